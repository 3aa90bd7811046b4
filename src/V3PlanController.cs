using System;
using System.Collections.Generic;
using System.Linq;
using ApiMsg = CVXmlApiMsg;
using CVModelsMsg = CVModels;
using CvEntitiesMsg = CVEntitiesMsg;
using GALLANIX.WebServer.Filters;
using GALLANIX.WebServer.Handlers.Common;
using GALLANIX.WebServer.Handlers.Plan;
using Microsoft.AspNetCore.Mvc;

namespace GALLANIX.WebServer.Controllers.V3
{
    /// <summary>
    /// V3 plan endpoints. Every route is exposed under both the /V3 and /AG prefixes, so a route
    /// change must be made to both attributes to keep them in step.
    /// </summary>
    public class V3PlanController : CVControllerBase
    {
        /// <summary>
        /// Kept from the constructor argument; the actions below create their handlers directly
        /// instead of using it.
        /// </summary>
        IServiceProvider provider;
        public V3PlanController(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            provider = serviceProvider;
            // Sets a per-request flag under the key "EnumNames" for use by other request-pipeline
            // code. Add throws if the key is already present in Items.
            HttpContext.Items.Add("EnumNames", true);
        }

        [HttpGet("/AG/PlanIds")]
        [HttpGet("/V3/PlanIds")]
        [ProducesResponseType(typeof(CVModelsMsg.EntityDetails), 200)]
        public IActionResult GetPlanIds()
        {
          // Lists identifiers and names of all plan entities. The empty string is passed as the
          // second argument to GetNameIds as is.
          return Ok(new Util().GetNameIds(CvEntitiesMsg.EntityType.kPlan, String.Empty));
        }

        /// <summary>
        /// This method create custom server plan
        /// </summary>
        /// <param name="request">Model that describes the parameters required for server plan creation</param>
        /// <returns>An object of PlanResp for this server plan creation request.</returns>
        [CVMandatoryFields]
        [ProducesResponseType(typeof(CVModelsMsg.PlanResp), 200)]
        [HttpPost("/AG/ServerPlan")]
        [HttpPost("/V3/ServerPlan")]
        public ActionResult CreateServerPlan([FromBody]CVModelsMsg.CreateServerPlan request)
        {
            // The request body's required fields are enforced by the CVMandatoryFields filter
            // before this runs. The handler result is always wrapped in 200.
            return Ok(new CVServerPlanV3().CreateServerPlan(request));
        }

        /// <summary>
        /// This method updates the server plan name or others
        /// </summary>
        /// <param name="plan">An object that describes the plan properties to be modified</param>
        /// <param name="planId">Id of the plan to be modified</param>
        /// <returns>A GenericResp of the plan modification task</returns>
        [HttpPut("/V3/ServerPlan/{planId}")]
        [HttpPut("/AG/ServerPlan/{planId}")]
        [ProducesResponseType(typeof(CVModelsMsg.GenericResp), 200)]
        [Parameter("PlanId","Id of the Plan to update")]
        public ActionResult UpdateServerPlan(int planId, [FromBody]CVModelsMsg.UpdateServerPlan plan)
        {
            // The result is returned with 200 whatever its contents, so callers must check the
            // GenericResp body for failure.
            return Ok(new CVServerPlanV3().UpdateServerPlan(plan, planId));
        }

        /// <summary>
        /// This method fetches the server plan properties
        /// </summary>
        /// <param name="planId">Id of the plan whose details are required</param>
        /// <returns>An object of ServerPlan</returns>
        [HttpGet("/V3/ServerPlan/{planId}")]
        [HttpGet("/AG/ServerPlan/{planId}")]
        [ProducesResponseType(typeof(CVModelsMsg.ServerPlan), 200)]
        [Parameter("PlanId","Id of the plan to fetch details")]
        public ActionResult GetServerPlanDetails(int planId)
        {
            return Ok(new CVServerPlanV3().GetServerPlanDetails(planId));
        }

        /// <summary>
        /// This method delete the server plan.
        /// </summary>
        /// <param name="planId">Id of the plan that required to be deleted</param>
        /// <returns>An object of Generic response</returns>
        [HttpDelete("/V3/ServerPlan/{planId}")]
        [HttpDelete("/AG/ServerPlan/{planId}")]
        [ProducesResponseType(typeof(CVModelsMsg.GenericResp), 200)]
        [ProducesResponseType(typeof(CVModelsMsg.GenericResp), 500)]
        [Parameter("PlanId","Id of the plan to delete")]
        public ActionResult DeleteServerPlan(int planId)
        {
            // Unlike the other plan endpoints here, delete turns a failure in the response body
            // into an HTTP status.
            CVModelsMsg.GenericResp resp = new CVServerPlanV3().DeleteServerPlan(planId);
            // Any non-zero errorCode becomes an HTTP 500 carrying the same GenericResp body, so
            // clients can still read the error details. Only errorCode 0 returns 200.
            if (resp.errorCode != 0)
            {
                return StatusCode(500, resp);
            }
            else
            {
                return Ok(resp);
            }
        }

        /// <summary>
        /// Used to get PlanList.
        /// This reroutes to V2 version of the API call.
        /// </summary>
        /// <returns>Http response containing Plan Summaries as per the filter</returns>
        /// <remarks>Sample response:
        /// GET /V3/Plan/Summary
        /// {
        ///    "plans": 
        ///          [
        ///             {
        ///              "plan":{
        ///                     "id": 1,
        ///                     "name": "MyPlan"
        ///                 },
        ///            "associatedEntities": 9,
        ///            "planType": 131074,
        ///            "RPOHours":7,
        ///            "numberOfCopies": 5,
        ///            "status": "Succeeded"
        ///           }]
        /// }
        /// </remarks>
        [HttpGet("/V3/Plan/Summary")]
        [HttpGet("/AG/Plan/Summary")]
        [ProducesResponseType(typeof(CVModelsMsg.PlanSummaryListResp), 200)]
        public ActionResult GetPlanSummariesV3()
        {
            // These are the fixed filter values passed to the V2 listing. No query parameters are
            // read here, so every caller gets the same filtering. The only exception is the
            // cache-based properties gathered below.
            ApiMsg.PlanType planType = ApiMsg.PlanType.kUnknown;
            ApiMsg.PlanSubtype subType = ApiMsg.PlanSubtype.kNullSubtype;
            string name = String.Empty;
            bool sortByReverse = false;
            bool includeSummary = true;
            bool includeSchedule = true;
            bool includeCategories = false;
            // A numResult of 0 and a startIndex of 0 are passed as they stand. Paging behaviour
            // for these values is decided by GetPlansList.
            int numResult = 0;
            int startIndex = 0;
            // This value and the two literal -1 arguments in the call below are passed through
            // unchanged to GetPlansList.
            int disPopularum = -1;
            Dictionary<string, object> propsCache = null;
            // propsCache starts as null and is filled by reference from the request. It is then
            // forwarded to GetPlansList either way.
            if (!GetEntityCacheFilterParams(ref propsCache))
            {
                Logger.Write(Services.Severity.kInfo, $"Found [{propsCache.Count}] cache based parametes in plans request.");
            }
            // Plan summaries come from the V2 listing call and are then reshaped into the V3
            // response model.
            var planSummaryResp = new CVEdgePlanV2().GetPlansList(planType, subType, sortByReverse, includeSummary,
                includeSchedule, includeCategories, name, numResult, startIndex, disPopularum, -1, -1 , propsCache);

            // Each V2 summary is projected into the V3 shape. RPOHours uses integer division, so
            // minutes are truncated, not rounded: 90 minutes gives 1, 59 minutes gives 0. The plan
            // subtype, not the plan type, is what gets mapped to the V3 planType field.
            return Ok(new CVModelsMsg.PlanSummaryListResp
            {
                plans = planSummaryResp.plans.Select(sum => new CVModelsMsg.PlanSummary
                {
                    plan = new CVModelsMsg.IdName
                    {
                        id = sum.plan.planId,
                        name = sum.plan.planName
                    },
                    planType = PlanSubTypeToCVModelsPlanType(sum.subtype),
                    associatedEntities = sum.numAssocEntities,
                    RPOHours = sum.rpoInMinutes / 60,
                    numberOfCopies = sum.numCopies,
                    status = sum.planStatusFlag
                }).ToList()
            });
        }

        /// <summary>
        /// Maps the detailed V2 plan subtype onto the coarser V3 plan type shown in summaries.
        /// Several subtypes collapse into one V3 type, so this mapping cannot be reversed.
        /// </summary>
        private static CVModelsMsg.PlanType PlanSubTypeToCVModelsPlanType(ApiMsg.PlanSubtype subtype)
        {
            switch(subtype)
            {
                case ApiMsg.PlanSubtype.kWindowsPhysicalServerProtection:
                case ApiMsg.PlanSubtype.kWindowsClusterProtection:
                    return CVModelsMsg.PlanType.kFileServerPlan;

                // Hypervisor, SQL Server and cloud VM backup subtypes are all reported as virtual
                // server plans.
                case  ApiMsg.PlanSubtype.kVMwareVirtualServerProtection:
                case ApiMsg.PlanSubtype.kHyperVVirtualServerProtection:
                case ApiMsg.PlanSubtype.kSQLServerPlan:
                case ApiMsg.PlanSubtype.kGcpVMBackupPlan:
                case ApiMsg.PlanSubtype.kAWSVMBackupPlan:
                case ApiMsg.PlanSubtype.kAzureVmBackupPlan:
                    return CVModelsMsg.PlanType.kVirtualServerPlan;

                case ApiMsg.PlanSubtype.kGcpNativePlan:
                    return CVModelsMsg.PlanType.kGcpNativePlan;

                case ApiMsg.PlanSubtype.kAwsNativeSplitPlan:
                    return CVModelsMsg.PlanType.kAWSNativePlan;

                case ApiMsg.PlanSubtype.kGcpNativeCloudDrEditionBackupPlan:
                    return CVModelsMsg.PlanType.kDRPlan;

                case ApiMsg.PlanSubtype.kGcpNativeSnapshotPlan:
                    return CVModelsMsg.PlanType.kGcpNativeSnapshotPlan;

                case ApiMsg.PlanSubtype.kGcpCloudRetentionPlan:
                    return CVModelsMsg.PlanType.kGcpCloudRetentionPlan;

                case ApiMsg.PlanSubtype.kUnifiedSecondaryPlan:
                    return CVModelsMsg.PlanType.kSecondaryPlan;

                default:
                    // Subtypes with no explicit case are cast straight to the V3 enum by numeric
                    // value. The result is only meaningful where both enums share that value;
                    // otherwise the caller receives an undeclared PlanType number.
                    return (CVModelsMsg.PlanType)subtype;
            }
        }

        /// <summary>
        /// This method retrieves backup destinations list
        /// </summary>
        /// <param name="planId">Id of the plan</param>
        /// <returns>An object of PlanBackupDestinations</returns> 
        /// <remarks> Sample request:
        /// 
        ///  GET /V3/ServerPlan/{planId}/BackupDestinations
        /// </remarks>
        [HttpGet("/V3/ServerPlan/{planId}/BackupDestinations")]
        [HttpGet("/AG/ServerPlan/{planId}/BackupDestinations")]
        [ProducesResponseType(typeof(CVModelsMsg.PlanBackupDestinations), 200)]
        [Parameter("planId","Id of the Plan to retrieve backup destinations")]
        public ActionResult GetPlanBackupDestinations(int planId)
        {
            // Each action creates a new handler instance per call, so no handler state is shared
            // between requests.
            return Ok(new CVServerPlanV3().GetBackupDestinations(planId));
        }
        /// <summary>
        /// This method creates the Destination policy
        /// </summary>
        /// <param name="request">Backup Destination request</param>
        /// <param name="planId">Id of the Plan</param>
        /// <returns>An object of associated policy IDs</returns>
        [CVMandatoryFields()]
        [HttpPost("/V3/ServerPlan/{planId}/BackupDestination")]
        [HttpPost("/AG/ServerPlan/{planId}/BackupDestination")]
        [ProducesResponseType(typeof(CVModelsMsg.PlanBackupDestinationResp), 200)]
        [Parameter("PlanId", "Id of the Plan to modify")]
        public ActionResult CreateStorageDestinationsV3([FromBody] CVModelsMsg.CreatePlanBackupDestinations request, int planId)
        {
            // The destination list comes from the body and the plan from the route. Required body
            // fields are checked by CVMandatoryFields first.
            return Ok(new CVServerPlanV3().AddBackupDestinations(request, planId));
        }
        /// <summary>
        /// This method Updates the Plans Backup Destination
        /// </summary>
        /// <param name="request">UpdatePlanBackupDestination Model</param>
        /// <param name="planId">Id of the Plan</param>
        /// <param name="BackupDestinationId">Id of the storage destination</param>
        /// <returns>An object describing backup destination Ids</returns>
        [HttpPut("/V3/ServerPlan/{planId}/BackupDestination/{BackupDestinationId}")]
        [HttpPut("/AG/ServerPlan/{planId}/BackupDestination/{BackupDestinationId}")]
        [Parameter("planId", "Id of the Plan to modify")]
        [Parameter("BackupDestinationId", "Id of the backupDestination to be modified")]
        [ProducesResponseType(typeof(CVModelsMsg.PlanBackupDestinationResp), 200)]
        public ActionResult ModifyBackupDestination([FromBody] CVModelsMsg.UpdatePlanBackupDestination request, int planId, int BackupDestinationId)
        {
            // Both the plan and the destination are identified by the route. No CVMandatoryFields
            // check applies to this body.
            return Ok(new CVServerPlanV3().UpdateBackupDestination(request, planId, BackupDestinationId));
        }
        /// <summary>
        /// This method Deletes the Plans Backup Destination
        /// </summary>
        /// <param name="planId">Id of the Plan</param>
        /// <param name="BackupDestinationId">Id of the backup copy</param>
        /// <returns>An object describing backup destination Ids</returns>
        [HttpDelete("/V3/ServerPlan/{planId}/BackupDestination/{BackupDestinationId}")]
        [HttpDelete("/AG/ServerPlan/{planId}/BackupDestination/{BackupDestinationId}")]
        [Parameter("planId", "Id of the Plan to modify")]
        [Parameter("BackupDestinationId", "Id of the backupDestination to be deleted")]
        [ProducesResponseType(typeof(CVModelsMsg.PlanBackupDestinationResp), 200)]
        public ActionResult DeleteBackupDestination(int planId, int BackupDestinationId)
        {
            // The handler response is returned with 200 even on failure, unlike DeleteServerPlan,
            // which maps errors to 500.
            return Ok(new CVServerPlanV3().DeleteBackupDestination(planId, BackupDestinationId));
        }
    }
}
