/*
 * Flattens a RapidTask and the record counts that RapidTaskInformation holds beside it into one
 * object. Transformer copies between the two shapes field by field, so a new count must be added
 * there, and to RapidJobService's task update to be stored.
 */
using MelraDex.Core.Data.Entities;

namespace MelraDex.Core.Data.Dto.RapidApi
{
    /// <summary>
    /// A rapid task with its record counts, as the workers see it.
    /// </summary>
    public class RapidTaskDto
    {
        public int RapidTaskId { get; set; }
        public int RapidJobId { get; set; }
        public RapidTaskType TaskType { get; set; }
        public RapidStatus Status { get; set; }
        public bool IsError { get; set; }
        public int InsertedRecords { get; set; }
        public int UpdatedRecords { get; set; }
        public int DeletedRecords { get; set; }
        public int ErrorRecords { get; set; }
        public int UnchangedProductCount { get; set; }
        public int ReEnabledProductCount { get; set; }
        public int IgnoredInRapidProductCount { get; set; }
        public int IgnoredSearchOptionProductCount { get; set; }
    }
}
