/*
 * Declares the V2 plan types and subtypes, and the V2 plan summary that the backup server stores
 * for each plan.
 */
using System.Collections.Generic;

namespace CVXmlApiMsg
{
    /// <summary>Plan types of the V2 plan listing.</summary>
    public enum PlanType
    {
        kUnknown
    }

    /// <summary>Plan subtypes of the V2 plan listing.</summary>
    public enum PlanSubtype
    {
        /// <summary>
        /// GetPlansList reads kNullSubtype as no subtype filter.
        /// </summary>
        kNullSubtype = 0,
        /// <summary>
        /// The members after kNullSubtype take 1, 2, 3 and so on by their order, so inserting one
        /// shifts every later value.
        /// </summary>
        kWindowsPhysicalServerProtection,
        kWindowsClusterProtection,
        kVMwareVirtualServerProtection,
        kHyperVVirtualServerProtection,
        kSQLServerPlan,
        kGcpVMBackupPlan,
        kAWSVMBackupPlan,
        kAzureVmBackupPlan,
        kGcpNativePlan,
        kAwsNativeSplitPlan,
        kGcpNativeCloudDrEditionBackupPlan,
        kGcpNativeSnapshotPlan,
        kGcpCloudRetentionPlan,
        kUnifiedSecondaryPlan,
        kServerPlan = 131074
    }

    /// <summary>V2 summary of a plan.</summary>
    public class PlanSummary
    {
        public CVEntitiesMsg.PlanEntity plan { get; set; }
        public PlanSubtype subtype { get; set; }
        public int numAssocEntities { get; set; }
        public int rpoInMinutes { get; set; }
        /// <summary>
        /// GetPlansList sets this from the plan's destination count before it lists.
        /// </summary>
        public int numCopies { get; set; }
        public string planStatusFlag { get; set; }
    }

    /// <summary>V2 plan listing.</summary>
    public class PlanSummaryList
    {
        public List<PlanSummary> plans { get; set; } = new List<PlanSummary>();
    }
}
