/*
 * Keeps the server plans in BackupServer.plans, with their backup destinations. CreateServerPlan
 * builds a StoredPlan of subtype kServerPlan and adds it under the lock. Every other call goes
 * through OnPlan, which finds the plan by id under that lock and runs a callback that edits the
 * plan or fills the response. OnDestination adds a lookup of one destination inside that callback.
 * Plans and destinations draw their ids from the same BackupServer.NextId counter, and a missing
 * plan or destination is reported in the response body as errorCode 404, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApiMsg = CVXmlApiMsg;
using CVModelsMsg = CVModels;
using CvEntitiesMsg = CVEntitiesMsg;
using GALLANIX.WebServer.Stubs;

namespace GALLANIX.WebServer.Handlers.Plan
{
    /// <summary>
    /// V3 server plan handler: server plans and their backup destinations on the backup server.
    /// A plan or destination that does not exist answers errorCode 404 with a message.
    /// </summary>
    public class CVServerPlanV3
    {
        /// <summary>
        /// The plan id is drawn before the destination ids, so with lastId at 4 the plan gets 5 and
        /// two destinations get 6 and 7.
        /// </summary>
        public CVModelsMsg.PlanResp CreateServerPlan(CVModelsMsg.CreateServerPlan request)
        {
            StoredPlan stored = new StoredPlan
            {
                summary = new ApiMsg.PlanSummary
                {
                    plan = new CvEntitiesMsg.PlanEntity { planId = BackupServer.NextId(), planName = request.planName },
                    subtype = ApiMsg.PlanSubtype.kServerPlan,
                    rpoInMinutes = request.rpoInMinutes,
                    planStatusFlag = "Succeeded"
                }
            };
            // The plan is not yet in the shared list, so its destinations are added without the
            // lock; the request's own destination objects are the ones stored.
            AddDestinations(stored, request.backupDestinations);
            lock (BackupServer.plans)
            {
                BackupServer.plans.Add(stored);
            }
            return new CVModelsMsg.PlanResp { plan = new CVModelsMsg.IdName { id = stored.summary.plan.planId, name = request.planName } };
        }

        public CVModelsMsg.GenericResp UpdateServerPlan(CVModelsMsg.UpdateServerPlan plan, int planId)
        {
            return OnPlan<CVModelsMsg.GenericResp>(planId, (stored, resp) =>
            {
                // A null member keeps its stored value, so a body with only newName leaves
                // rpoInMinutes as it was.
                stored.summary.plan.planName = plan.newName ?? stored.summary.plan.planName;
                stored.summary.rpoInMinutes = plan.rpoInMinutes ?? stored.summary.rpoInMinutes;
            });
        }

        public CVModelsMsg.ServerPlan GetServerPlanDetails(int planId)
        {
            return OnPlan<CVModelsMsg.ServerPlan>(planId, (stored, resp) =>
            {
                resp.plan = new CVModelsMsg.IdName { id = planId, name = stored.summary.plan.planName };
                resp.rpoInMinutes = stored.summary.rpoInMinutes;
                // ToList copies the list while the lock is held, so later adds or removals do not
                // change this response; the destination objects themselves are still shared.
                resp.backupDestinations = stored.backupDestinations.ToList();
            });
        }

        public CVModelsMsg.GenericResp DeleteServerPlan(int planId)
        {
            // OnPlan holds the lock on BackupServer.plans while this runs, so the list may be
            // changed here directly.
            return OnPlan<CVModelsMsg.GenericResp>(planId, (stored, resp) => BackupServer.plans.Remove(stored));
        }

        public CVModelsMsg.PlanBackupDestinations GetBackupDestinations(int planId)
        {
            return OnPlan<CVModelsMsg.PlanBackupDestinations>(planId, (stored, resp) => resp.backupDestinations = stored.backupDestinations.ToList());
        }

        public CVModelsMsg.PlanBackupDestinationResp AddBackupDestinations(CVModelsMsg.CreatePlanBackupDestinations request, int planId)
        {
            // Unlike at creation, adding runs under the lock, because the plan is already in the
            // shared list.
            return OnPlan<CVModelsMsg.PlanBackupDestinationResp>(planId, (stored, resp) => resp.backupDestinations = AddDestinations(stored, request.backupDestinations));
        }

        public CVModelsMsg.PlanBackupDestinationResp UpdateBackupDestination(CVModelsMsg.UpdatePlanBackupDestination request, int planId, int backupDestinationId)
        {
            return OnDestination(planId, backupDestinationId, (stored, destination) =>
            {
                destination.backupDestinationName = request.backupDestinationName ?? destination.backupDestinationName;
                destination.retentionPeriodDays = request.retentionPeriodDays ?? destination.retentionPeriodDays;
            });
        }

        public CVModelsMsg.PlanBackupDestinationResp DeleteBackupDestination(int planId, int backupDestinationId)
        {
            // The response still names the deleted destination, since IdNames reads the removed
            // object.
            return OnDestination(planId, backupDestinationId, (stored, destination) => stored.backupDestinations.Remove(destination));
        }

        /// <summary>Runs work on a plan under the backup server's lock, or answers that it does not exist.</summary>
        private static T OnPlan<T>(int planId, Action<StoredPlan, T> work) where T : CVModelsMsg.GenericResp, new()
        {
            // errorCode stays 0, meaning success, unless the plan or destination is missing.
            T resp = new T();
            lock (BackupServer.plans)
            {
                StoredPlan stored = BackupServer.plans.FirstOrDefault(plan => plan.summary.plan.planId == planId);
                if (stored == null)
                {
                    resp.errorCode = 404;
                    resp.errorMessage = $"Plan [{planId}] does not exist.";
                }
                else
                {
                    // The callback runs with the lock held, so every other plan call waits until
                    // it returns.
                    work(stored, resp);
                }
            }
            return resp;
        }

        /// <summary>Runs work on a destination of a plan and answers the destination's id and name.</summary>
        private static CVModelsMsg.PlanBackupDestinationResp OnDestination(int planId, int backupDestinationId, Action<StoredPlan, CVModelsMsg.BackupDestination> work)
        {
            return OnPlan<CVModelsMsg.PlanBackupDestinationResp>(planId, (stored, resp) =>
            {
                CVModelsMsg.BackupDestination destination = stored.backupDestinations.FirstOrDefault(dest => dest.backupDestinationId == backupDestinationId);
                if (destination == null)
                {
                    resp.errorCode = 404;
                    resp.errorMessage = $"Backup destination [{backupDestinationId}] does not exist in plan [{planId}].";
                    // The callback is skipped, and backupDestinations stays null in the 404
                    // response.
                    return;
                }
                work(stored, destination);
                // Read after the callback, so an update answers with the new name.
                resp.backupDestinations = IdNames(new[] { destination });
            });
        }

        /// <summary>Adds destinations to a plan, each with a new id, and answers their ids and names.</summary>
        private static List<CVModelsMsg.IdName> AddDestinations(StoredPlan stored, List<CVModelsMsg.BackupDestination> destinations)
        {
            // Any id the client sent is overwritten: each destination gets the next counter value,
            // in list order.
            destinations.ForEach(destination => destination.backupDestinationId = BackupServer.NextId());
            stored.backupDestinations.AddRange(destinations);
            return IdNames(destinations);
        }

        private static List<CVModelsMsg.IdName> IdNames(IEnumerable<CVModelsMsg.BackupDestination> destinations)
        {
            return destinations.Select(dest => new CVModelsMsg.IdName { id = dest.backupDestinationId, name = dest.backupDestinationName }).ToList();
        }
    }
}
