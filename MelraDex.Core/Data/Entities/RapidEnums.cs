namespace MelraDex.Core.Data.Entities
{
    /// <summary>
    /// The stage a rapid job is in.
    /// </summary>
    public enum RapidState
    {
        Reporting = 1,
        Pushing = 2
    }

    /// <summary>
    /// The status of a rapid task.
    /// </summary>
    public enum RapidStatus
    {
        Queued = 1,
        Processing = 2,
        Finished = 3,
        Unqueued = 4
    }

    /// <summary>
    /// The work a rapid task does.
    /// </summary>
    public enum RapidTaskType
    {
        PushInserts = 1,
        PushUpdates,
        PushDeletes,
        RapidProductReport,
        RapidProductCleanup,
        PushErrors,
        ResetRapidProductIdToNull,
        PushComparisonProducts,
        PushCategories,
        PushColors,
        PushImages,
        PushMaterials,
        PushPatterns,
        RapidProductDownload,
        PushRelatedProducts,
        PushSpecifications,
        PushSearchOptions
    }

    /// <summary>
    /// The processing status of a stored product update.
    /// </summary>
    public enum RapidDataProcessStatus
    {
        Queued = 1
    }
}
