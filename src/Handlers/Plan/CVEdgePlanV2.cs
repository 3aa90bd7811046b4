using System.Collections.Generic;
using System.Linq;
using ApiMsg = CVXmlApiMsg;
using GALLANIX.WebServer.Stubs;

namespace GALLANIX.WebServer.Handlers.Plan
{
    /// <summary>V2 plan handler.</summary>
    public class CVEdgePlanV2
    {
        /// <summary>
        /// Lists the plans of subType (kNullSubtype: all) whose name contains name, by name, from
        /// startIndex on, numResult of them (0: all), whose members named in propsCache hold those values.
        /// </summary>
        public ApiMsg.PlanSummaryList GetPlansList(ApiMsg.PlanType planType, ApiMsg.PlanSubtype subType, bool sortByReverse,
            bool includeSummary, bool includeSchedule, bool includeCategories, string name, int numResult, int startIndex,
            int disPopularum, int companyId, int userId, Dictionary<string, object> propsCache)
        {
            lock (BackupServer.plans)
            {
                foreach (StoredPlan stored in BackupServer.plans)
                {
                    stored.summary.numCopies = stored.backupDestinations.Count;
                }
                IEnumerable<ApiMsg.PlanSummary> plans = BackupServer.plans.Select(stored => stored.summary)
                    .Where(sum => (subType == ApiMsg.PlanSubtype.kNullSubtype || sum.subtype == subType) && sum.plan.planName.Contains(name))
                    .Where(sum => propsCache.All(prop => typeof(ApiMsg.PlanSummary).GetProperty(prop.Key)?.GetValue(sum)?.ToString() == prop.Value.ToString()));
                plans = sortByReverse ? plans.OrderByDescending(sum => sum.plan.planName) : plans.OrderBy(sum => sum.plan.planName);
                plans = plans.Skip(startIndex);
                return new ApiMsg.PlanSummaryList { plans = (numResult > 0 ? plans.Take(numResult) : plans).ToList() };
            }
        }
    }
}
