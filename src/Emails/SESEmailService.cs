/*
 * Sends one EmailInfo through Amazon SES with the credentials and region held in an EmailSetting.
 * Each Send creates and disposes its own client, so nothing is kept between calls. The sender
 * address is taken from EmailInfo.FromEmail, not from EmailSetting.FromEmail.
 */
using Amazon;
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;

namespace MelraDex.RapidApi.Emails
{
    /// <summary>
    /// Sends e-mails through Amazon SES.
    /// </summary>
    public class SESEmailService
    {
        private readonly EmailSetting _emailSetting;

        /// <summary>
        /// SESEmailService
        /// </summary>
        public SESEmailService(EmailSetting emailSetting)
        {
            _emailSetting = emailSetting;
        }

        /// <summary>
        /// Sends the e-mail to its recipients.
        /// </summary>
        public void Send(EmailInfo emailInfo)
        {
            // RegionName must be a system name such as us-east-1, which GetBySystemName resolves
            // to the endpoint.
            using (var client = new AmazonSimpleEmailServiceClient(_emailSetting.AccessKey, _emailSetting.SecretKey,
                RegionEndpoint.GetBySystemName(_emailSetting.RegionName)))
            {
                // Nothing here catches errors, so any failure of SendEmail reaches the caller. The
                // using block still disposes the client.
                client.SendEmail(new SendEmailRequest
                {
                    Source = emailInfo.FromEmail,
                    Destination = new Destination { ToAddresses = emailInfo.Recipients },
                    Message = new Message
                    {
                        Subject = new Content(emailInfo.Subject),
                        Body = new Body { Html = new Content(emailInfo.HtmlBody), Text = new Content(emailInfo.TextBody) }
                    }
                });
            }
        }
    }
}
