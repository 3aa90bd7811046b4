using System.Linq;
using CVModelsMsg = CVModels;
using CvEntitiesMsg = CVEntitiesMsg;
using GALLANIX.WebServer.Stubs;

namespace GALLANIX.WebServer.Handlers.Common
{
    /// <summary>Lookups shared by the controllers.</summary>
    public class Util
    {
        /// <summary>Lists the ids and names of the plans, the backup server's entities, whose name contains nameFilter.</summary>
        public CVModelsMsg.EntityDetails GetNameIds(CvEntitiesMsg.EntityType entityType, string nameFilter)
        {
            lock (BackupServer.plans)
            {
                return new CVModelsMsg.EntityDetails
                {
                    entities = BackupServer.plans.Select(stored => stored.summary.plan)
                        .Where(plan => plan.planName.Contains(nameFilter))
                        .Select(plan => new CVModelsMsg.IdName { id = plan.planId, name = plan.planName }).ToList()
                };
            }
        }
    }
}
