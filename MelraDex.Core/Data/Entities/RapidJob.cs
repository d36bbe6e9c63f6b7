namespace MelraDex.Core.Data.Entities
{
    /// <summary>
    /// A rapid job: the work queued for one vendor and site.
    /// </summary>
    public class RapidJob
    {
        public int Id { get; set; }
        public int VendorId { get; set; }
        public int SiteId { get; set; }
        public RapidState State { get; set; }

        /// <summary>
        /// Notification addresses, separated by ; or ,
        /// </summary>
        public string Emails { get; set; }
    }
}
