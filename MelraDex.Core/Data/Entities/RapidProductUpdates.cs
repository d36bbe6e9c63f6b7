namespace MelraDex.Core.Data.Entities
{
    /// <summary>
    /// A product update reported by a rapid job, stored for later processing.
    /// </summary>
    public class RapidProductUpdates
    {
        public int Id { get; set; }
        public int JobId { get; set; }
        public string ProductJson { get; set; }
        public string ProductUpdateType { get; set; }
        public RapidDataProcessStatus Status { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// The production push sync record of a rapid job.
    /// </summary>
    public class RapidProductUpdateJob
    {
        public int Id { get; set; }
        public int RapidJobId { get; set; }
        public bool IsSynced { get; set; }
        public bool Enabled { get; set; }
    }
}
