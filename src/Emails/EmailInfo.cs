/*
 * Holds one message for SESEmailService.Send, which makes Recipients the To addresses and sends
 * both HtmlBody and TextBody.
 */
using System.Collections.Generic;

namespace MelraDex.RapidApi.Emails
{
    /// <summary>
    /// One notification e-mail.
    /// </summary>
    public class EmailInfo
    {
        public List<string> Recipients { get; set; }
        public string FromEmail { get; set; }
        public string Subject { get; set; }
        public string HtmlBody { get; set; }
        public string TextBody { get; set; }
    }
}
