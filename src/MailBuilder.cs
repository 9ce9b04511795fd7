/*
 * Wraps the Limilabs mail builder so a message can be assembled from plain strings. Sender, To,
 * Reply-To, Cc and Bcc are parsed from address text. Plain and HTML bodies, inline images, file
 * attachments and an optional signing certificate are added to the same underlying builder. One
 * address parser instance is reused for every call. Create is internal, so the finished IMail is
 * obtained through MailMessage, which calls Create in its constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using cylatroTools.Linq;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;

namespace CYLATRO.Mailing
{
    public class MailBuilder
    {
        private readonly global::Limilabs.Mail.MailBuilder _builder;

        private readonly global::Limilabs.Mail.Headers.MailAddressParser _parser;

        public MailBuilder()
        {
            _builder = new global::Limilabs.Mail.MailBuilder();
            _parser = new global::Limilabs.Mail.Headers.MailAddressParser();
        }

        public string Subject
        {
            get { return _builder.Subject; }
            set { _builder.Subject = value; }
        }

        public void AddHtml(string html)
        {
            _builder.Html = html;
        }

        /// <summary>
        /// Keeps only the address of each mailbox parsed from the text and replaces its display
        /// name with the given company name.
        /// </summary>
        public void AddSenderFromStringWithFirma(string fromAdresses, string firma)
        {
            foreach (var from in _parser.ParseOne(fromAdresses).GetMailboxes())
            {
                _builder.From.AddRange(new MailBox(from.Address, firma).GetMailboxes());
            }
        }

        public void AddSenderFromString(string fromAdresses)
        {
            foreach (var from in _parser.ParseOne(fromAdresses).GetMailboxes())
            {
                _builder.From.Add(from);
            }
        }

        /// <summary>
        /// Parses a list of addresses and appends each one, so repeated calls add to the recipients
        /// already present.
        /// </summary>
        public void AddTOFromString(string toAdresses)
        {
            foreach (var to in _parser.Parse(toAdresses))
            {
                _builder.To.Add(to);
            }
        }

        public void AddReplyToFromString(string replyToAddresses)
        {
            foreach (var replyTo in _parser.Parse(replyToAddresses))
            {
                _builder.ReplyTo.Add(replyTo);
            }
        }

        public void AddCCFromString(string ccAdresses)
        {
            // Blank or whitespace-only input adds nothing and never reaches the parser.
            if (string.IsNullOrWhiteSpace(ccAdresses))
            {
                return;
            }

            foreach (var cc in _parser.Parse(ccAdresses))
            {
                _builder.Cc.Add(cc);
            }
        }

        public void AddBCCFromString(string bccAdresses)
        {
            // A blank string becomes an empty sequence, so the loop below adds nothing.
            var bcc = string.IsNullOrWhiteSpace(bccAdresses)
                ? Enumerable.Empty<MailAddress>()
                : _parser.Parse(bccAdresses);
            foreach (var bCc in bcc)
            {
                _builder.Bcc.Add(bCc);
            }
        }

        /// <summary>
        /// Adds the bytes as an inline visual and tags it with the content id and the parsed MIME
        /// type, so HTML can reference it through that cid.
        /// </summary>
        public void SetMimeData(byte[] content, string contentId, string mimeType)
        {
            var visual = _builder.AddVisual(content);
            visual.ContentId = contentId;
            visual.ContentType = ContentType.Parse(mimeType);
        }

        public void AddAttachment(string contentId, string filename)
        {
            // Adds the file only when no visual already uses this content id, so each id is
            // embedded at most once and later calls with the same id are ignored.
            if (_builder.Visuals.All(item => item.ContentId != contentId))
            {
                _builder.AddVisual(filename).ContentId = contentId;
            }
        }

        /// <summary>
        /// Each file name is read into a MIME attachment by the factory and added in the order
        /// given.
        /// </summary>
        public void AddAttachment(IEnumerable<string> attachmentFileNames)
        {
            var factory = new MimeFactory();
            foreach (var attachmentName in attachmentFileNames)
            {
                var attachment = factory.CreateFromFile(attachmentName);
                _builder.AddAttachment(attachment);
            }
        }

        public void AddBodyPlainText(string bodyPlainText)
        {
            // A null or empty text leaves any plain body set earlier in place.
            if (!string.IsNullOrEmpty(bodyPlainText))
            {
                _builder.Text = bodyPlainText;
            }
        }

        public void SignWith(X509Certificate2 certificate)
        {
            _builder.SignWith(certificate);
        }

        internal IMail Create()
        {
            return _builder.Create();
        }
    }
}
