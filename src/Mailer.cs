/*
 * Sends one message per call over a fresh SMTP connection. Each call connects, checks that the
 * mail has at least one To recipient, hands it to the SMTP sender and disconnects. The message's
 * OnSent callback receives any exception before it is rethrown, or null after success.
 */
using System;
using System.Linq;

namespace CYLATRO.Mailing
{
    public class Mailer : IMailer
    {
        private readonly MailerSmtp _mailer;

        /// <summary>
        /// Creates one MailerSmtp up front; each send reuses it but opens a new connection.
        /// </summary>
        public Mailer(PostfachOptions options)
        {
            Options = options;

            _mailer = new MailerSmtp(options);
        }

        public PostfachOptions Options { get; }

        public void Send(IMailMessage message)
        {
            Send(message, null);
        }

        public void Send(IMailMessage message, PostfachOptions imapPostfachToSaveMailIn)
        {
            TrySend(message, imapPostfachToSaveMailIn);
        }

        /// <summary>
        /// Disconnect sits in finally, so the connection is released whether sending succeeded or
        /// failed. OnSent(null) is reached only when nothing was thrown.
        /// </summary>
        private void TrySend(IMailMessage message, PostfachOptions imapPostfachToSaveMailIn)
        {
            try
            {
                _mailer.Connect();

                SendMessage(message, imapPostfachToSaveMailIn);
            }
            catch (Exception ex)
            {
                message.OnSent(ex);
                throw;
            }
            finally
            {
                _mailer.Disconnect();
            }

            message.OnSent(null);
        }

        private void SendMessage(IMailMessage message, PostfachOptions imapPostfachToSaveMailIn)
        {
            // Only To recipients count here; a mail with only Cc or Bcc addresses is rejected.
            if (message.Mail.To.Any() == false)
            {
	            throw new NoRecipientsException("Kein Mailempfänger vorhanden");
            }

            // MailerSmtp sets this flag after a successful login, or when no user name is
            // configured.
            if (_mailer.IsConnected)
            {
                _mailer.Send(message.Mail, imapPostfachToSaveMailIn);
            }
        }

        #region IDisposable

        /// <summary>
        /// Disposing ends any SMTP session that is still open.
        /// </summary>
        public void Dispose()
        {
            _mailer?.Dispose();
        }
        #endregion
    }
}
