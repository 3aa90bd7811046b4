namespace CVEntitiesMsg
{
    /// <summary>Types of the entities that the backup server holds.</summary>
    public enum EntityType
    {
        kPlan
    }

    /// <summary>Id and name of a plan, as the backup server gives them.</summary>
    public class PlanEntity
    {
        public int planId { get; set; }
        public string planName { get; set; }
    }
}
