using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace CVModels
{
    public class IdName
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    /// <summary>Outcome of a call: errorCode 0 for success, else non-zero with a message.</summary>
    public class GenericResp
    {
        public int errorCode { get; set; }
        public string errorMessage { get; set; }
    }

    public class EntityDetails
    {
        public List<IdName> entities { get; set; }
    }

    public class BackupDestination
    {
        public int backupDestinationId { get; set; }
        [Required]
        public string backupDestinationName { get; set; }
        public int retentionPeriodDays { get; set; }
    }

    public class CreateServerPlan
    {
        [Required]
        public string planName { get; set; }
        public int rpoInMinutes { get; set; }
        [Required]
        public List<BackupDestination> backupDestinations { get; set; }
    }

    /// <summary>Response to a plan creation: the new plan's id and name.</summary>
    public class PlanResp : GenericResp
    {
        public IdName plan { get; set; }
    }

    /// <summary>Request to update a server plan: only the members given change.</summary>
    public class UpdateServerPlan
    {
        public string newName { get; set; }
        public int? rpoInMinutes { get; set; }
    }

    public class ServerPlan : GenericResp
    {
        public IdName plan { get; set; }
        public int rpoInMinutes { get; set; }
        public List<BackupDestination> backupDestinations { get; set; }
    }

    public class PlanBackupDestinations : GenericResp
    {
        public List<BackupDestination> backupDestinations { get; set; }
    }

    public class CreatePlanBackupDestinations
    {
        [Required]
        public List<BackupDestination> backupDestinations { get; set; }
    }

    /// <summary>Request to update a backup destination: only the members given change.</summary>
    public class UpdatePlanBackupDestination
    {
        public string backupDestinationName { get; set; }
        public int? retentionPeriodDays { get; set; }
    }

    /// <summary>Ids and names of the backup destinations that a call added, changed or deleted.</summary>
    public class PlanBackupDestinationResp : GenericResp
    {
        public List<IdName> backupDestinations { get; set; }
    }

    /// <summary>Plan types shown in plan summaries.</summary>
    public enum PlanType
    {
        kFileServerPlan = 1,
        kVirtualServerPlan,
        kGcpNativePlan,
        kAWSNativePlan,
        kDRPlan,
        kGcpNativeSnapshotPlan,
        kGcpCloudRetentionPlan,
        kSecondaryPlan
    }

    public class PlanSummary
    {
        public IdName plan { get; set; }
        public PlanType planType { get; set; }
        public int associatedEntities { get; set; }
        public int RPOHours { get; set; }
        public int numberOfCopies { get; set; }
        public string status { get; set; }
    }

    public class PlanSummaryListResp
    {
        public List<PlanSummary> plans { get; set; }
    }
}
