/*
 * Sends messages and can also save a copy to an IMAP mailbox; it must be disposed.
 */
using System;

namespace CYLATRO.Mailing
{
    public interface IMailer : IDisposable
    {
        void Send(IMailMessage message, PostfachOptions imapPostfachToSaveMailIn);

        void Send(IMailMessage message);
    }
}
