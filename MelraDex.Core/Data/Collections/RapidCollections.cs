using System.Collections.Generic;
using MelraDex.Core.Data.Entities;

namespace MelraDex.Core.Data.Collections
{
    /// <summary>
    /// A list of rapid jobs.
    /// </summary>
    public class RapidJobCollection : List<RapidJob>
    {
    }

    /// <summary>
    /// A list of rapid tasks with their record counts.
    /// </summary>
    public class RapidTaskInformationCollection : List<RapidTaskInformation>
    {
    }

    /// <summary>
    /// A rapid task together with its record counts.
    /// </summary>
    public class RapidTaskInformation
    {
        public RapidTask RapidTask { get; set; }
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
