/*
 * Carries the exception from a send attempt, or null when Mailer reports success.
 */
using System;

namespace CYLATRO.Mailing
{
    public class MailMessageSentEventArgs : EventArgs
    {
        public readonly Exception Error;

        public MailMessageSentEventArgs(Exception error)
        {
            Error = error;
        }
    }
}
