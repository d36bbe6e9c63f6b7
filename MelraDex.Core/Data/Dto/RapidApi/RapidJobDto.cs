/*
 * Carries one rapid job to the workers: the RapidJob columns, plus a vendor name and site URL that
 * the entity lacks, and its tasks as RapidTaskDto with their counts.
 */
using System.Collections.Generic;
using MelraDex.Core.Data.Entities;

namespace MelraDex.Core.Data.Dto.RapidApi
{
    /// <summary>
    /// A rapid job as the workers see it.
    /// </summary>
    public class RapidJobDto
    {
        public int RapidJobId { get; set; }
        public int VendorId { get; set; }
        public string VendorName { get; set; }
        public int SiteId { get; set; }
        public string SiteUrl { get; set; }
        public RapidState State { get; set; }
        public string Emails { get; set; }
        public List<RapidTaskDto> RapidTasks { get; set; }
    }
}
