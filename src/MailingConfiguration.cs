/*
 * Collects the string inputs for one mail: sender and company, recipient, reply-to, Cc and Bcc
 * lists, subject, and plain and HTML bodies. It also holds an attachment list that callers fill
 * directly.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace CYLATRO.Mailing
{
    public class MailingConfiguration
    {
	    private readonly IList<IAttachment> _attachments;
        /// <summary>
        /// Defaults to "Nachricht", so Description starts out non-null.
        /// </summary>
        private string _description = "Nachricht";

        public MailingConfiguration()
        {
	        _attachments = new List<IAttachment>();
        }

        [NotNull]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Sender { get; set; }

        public string SenderCompany { get; set; }

        public string Recipients { get; set; }

        public string ReplyTo { get; set; }

        public string Cc { get; set; }

        public string Bcc { get; set; }

        public string Subject { get; set; }

        public string BodyPlain { get; set; }

        public string BodyHtml { get; set; }

        /// <summary>
        /// Returns the same list instance each time, so adding to it changes this configuration.
        /// </summary>
        public IList<IAttachment> Attachments => _attachments;
    }
}
