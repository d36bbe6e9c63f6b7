using System.Collections.Generic;
using MelraDex.Core.Data.Entities;

namespace MelraDex.Core.Data.Dto.RapidApi
{
    /// <summary>
    /// The product updates that a rapid job reports.
    /// </summary>
    public class RapidProductUpdatesRequestDto
    {
        public List<RapidProductUpdatesDto> Products { get; set; }
    }

    /// <summary>
    /// One updated product of a rapid job.
    /// </summary>
    public class RapidProductUpdatesDto
    {
        public int JobId { get; set; }
        public string ProductStatus { get; set; }
        public Product UpdatedProduct { get; set; }
    }

    /// <summary>
    /// Confirms that a rapid job's production push is synced.
    /// </summary>
    public class ProductionPushSyncConfirmationRequestDto
    {
        public int JobId { get; set; }
    }
}
