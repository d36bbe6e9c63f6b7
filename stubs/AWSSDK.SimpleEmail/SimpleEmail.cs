// Stand-in for AWSSDK.SimpleEmail, which is not served here: just the members that SESEmailService
// calls. In place of Amazon SES it writes each message it is asked to send to a file in the folder
// that the appSetting SimpleEmailOutbox names (relative to the application root).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Amazon.SimpleEmail.Model;

namespace Amazon.SimpleEmail
{
    public class AmazonSimpleEmailServiceClient : IDisposable
    {
        public AmazonSimpleEmailServiceClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
        }

        public SendEmailResponse SendEmail(SendEmailRequest request)
        {
            var messageId = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}";
            var outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["SimpleEmailOutbox"]);
            Directory.CreateDirectory(outbox);
            File.WriteAllText(Path.Combine(outbox, messageId + ".txt"),
                $"From: {request.Source}\nTo: {string.Join(", ", request.Destination.ToAddresses)}\n" +
                $"Subject: {request.Message.Subject.Data}\n\n--- text ---\n{request.Message.Body.Text?.Data}\n" +
                $"--- html ---\n{request.Message.Body.Html?.Data}\n");
            return new SendEmailResponse { MessageId = messageId };
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.SimpleEmail.Model
{
    public class SendEmailRequest
    {
        public string Source { get; set; }
        public Destination Destination { get; set; }
        public Message Message { get; set; }
    }

    public class SendEmailResponse
    {
        public string MessageId { get; set; }
    }

    public class Destination
    {
        public List<string> ToAddresses { get; set; } = new List<string>();
    }

    public class Message
    {
        public Content Subject { get; set; }
        public Body Body { get; set; }
    }

    public class Body
    {
        public Content Html { get; set; }
        public Content Text { get; set; }
    }

    public class Content
    {
        public Content(string data)
        {
            Data = data;
        }

        public string Data { get; set; }
    }
}
