// Stand-in for Limilabs Mail.dll (Limilabs.Mail), which no registry here serves; it hands the work on to MimeKit.
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;
using MimeKit;
using MimeKit.Cryptography;

namespace Limilabs.Mail
{
    public interface IMail
    {
        IList<MailAddress> To { get; }

        string MessageID { get; set; }
    }

    internal sealed class MimeMail : IMail
    {
        public MimeMail(MimeMessage message, IList<MailAddress> to)
        {
            Message = message;
            To = to;
        }

        public MimeMessage Message { get; }

        public IList<MailAddress> To { get; }

        public string MessageID
        {
            get { return Message.MessageId; }
            set { Message.MessageId = value; }
        }
    }

    public class MailBuilder
    {
        private readonly List<MimeData> _attachments = new List<MimeData>();

        private X509Certificate2 _certificate;

        public string Subject { get; set; }

        public string Html { get; set; }

        public string Text { get; set; }

        public IList<MailBox> From { get; } = new List<MailBox>();

        public IList<MailAddress> To { get; } = new List<MailAddress>();

        public IList<MailAddress> Cc { get; } = new List<MailAddress>();

        public IList<MailAddress> Bcc { get; } = new List<MailAddress>();

        public IList<MailAddress> ReplyTo { get; } = new List<MailAddress>();

        public IList<MimeData> Visuals { get; } = new List<MimeData>();

        public MimeData AddVisual(byte[] content)
        {
            var visual = new MimeData(new MimePart { Content = new MimeContent(new System.IO.MemoryStream(content)) });
            Visuals.Add(visual);
            return visual;
        }

        public MimeData AddVisual(string file)
        {
            var visual = new MimeFactory().CreateFromFile(file);
            Visuals.Add(visual);
            return visual;
        }

        public void AddAttachment(MimeData attachment)
        {
            _attachments.Add(attachment);
        }

        public void SignWith(X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        public IMail Create()
        {
            var message = new MimeMessage { Subject = Subject ?? string.Empty };
            message.From.AddRange(From.Select(ToMimeKit));
            message.To.AddRange(To.Select(ToMimeKit));
            message.Cc.AddRange(Cc.Select(ToMimeKit));
            message.Bcc.AddRange(Bcc.Select(ToMimeKit));
            message.ReplyTo.AddRange(ReplyTo.Select(ToMimeKit));

            var body = new BodyBuilder { TextBody = Text, HtmlBody = Html };
            foreach (var visual in Visuals)
            {
                body.LinkedResources.Add(WithDisposition(visual, ContentDisposition.Inline));
            }

            foreach (var attachment in _attachments)
            {
                body.Attachments.Add(WithDisposition(attachment, ContentDisposition.Attachment));
            }

            message.Body = body.ToMessageBody();
            if (_certificate != null)
            {
                using (var context = new TemporarySecureMimeContext())
                {
                    message.Body = MultipartSigned.Create(context, new CmsSigner(_certificate), message.Body);
                }
            }

            return new MimeMail(message, To.ToList());
        }

        private static MimePart WithDisposition(MimeData data, string disposition)
        {
            data.Part.ContentDisposition = new ContentDisposition(disposition) { FileName = data.Part.FileName };
            return data.Part;
        }

        private static InternetAddress ToMimeKit(MailAddress address)
        {
            return address is MailBox box
                ? new MailboxAddress(box.Name, box.Address)
                : new GroupAddress(((MailGroup)address).Name, address.GetMailboxes().Select(ToMimeKit));
        }
    }
}
