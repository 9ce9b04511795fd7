/*
 * Pairs a built mail with a callback that reports the outcome of sending it.
 */
using System;
using Limilabs.Mail;

namespace CYLATRO.Mailing
{
    public interface IMailMessage
    {
        IMail Mail { get; }

        void OnSent(Exception error);
    }
}
