namespace MelraDex.RapidApi.Emails
{
    /// <summary>
    /// The Amazon SES settings and the addresses used by notification e-mails.
    /// </summary>
    public class EmailSetting
    {
        /// <summary>
        /// EmailSetting
        /// </summary>
        public EmailSetting(string accessKey, string secretKey, string regionName, string fromEmail, string rapidAdminReportPageUrl)
        {
            AccessKey = accessKey;
            SecretKey = secretKey;
            RegionName = regionName;
            FromEmail = fromEmail;
            RapidAdminReportPageUrl = rapidAdminReportPageUrl;
        }

        public string AccessKey { get; }
        public string SecretKey { get; }
        public string RegionName { get; }
        public string FromEmail { get; }
        public string RapidAdminReportPageUrl { get; }
    }
}
