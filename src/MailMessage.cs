/*
 * Builds the mail once, at construction, from a MailBuilder and raises the Sent event when the
 * sender reports the outcome. A null error in the event args means the send succeeded.
 */
using System;
using Limilabs.Mail;

namespace CYLATRO.Mailing
{
    public sealed class MailMessage : IMailMessage
    {
        public event EventHandler<MailMessageSentEventArgs> Sent;

        public MailMessage(MailBuilder mailBuilder, string description)
        {
            Mail = mailBuilder.Create();
            Description = description;
        }

        public IMail Mail { get; }

        public string Description { get; }

        public void OnSent(Exception error)
        {
            Sent?.Invoke(this, new MailMessageSentEventArgs(error));
        }
    }
}
