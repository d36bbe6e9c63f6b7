namespace MelraDex.Core.Data.Entities
{
    /// <summary>
    /// One task of a rapid job.
    /// </summary>
    public class RapidTask
    {
        public int Id { get; set; }
        public int RapidJobId { get; set; }
        public RapidTaskType TaskType { get; set; }
        public RapidStatus Status { get; set; }
        public bool IsError { get; set; }
    }
}
