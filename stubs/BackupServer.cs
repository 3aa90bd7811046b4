// A plain in-memory stand-in for the backup server that owns the plans. That server commands
// other machines and is not rebuilt here: this only holds each plan as its V2 summary, with its
// backup destinations, and hands out new ids. The handlers in src/ do the work on it.
using System.Collections.Generic;
using System.Threading;

namespace GALLANIX.WebServer.Stubs
{
    /// <summary>A plan as the backup server holds it.</summary>
    public class StoredPlan
    {
        public CVXmlApiMsg.PlanSummary summary { get; set; }
        public List<CVModels.BackupDestination> backupDestinations { get; set; } = new List<CVModels.BackupDestination>();
    }

    /// <summary>The backup server's plans. Lock on plans for every use.</summary>
    public static class BackupServer
    {
        private static int lastId;

        public static readonly List<StoredPlan> plans = new List<StoredPlan>();

        public static int NextId()
        {
            return Interlocked.Increment(ref lastId);
        }
    }
}
