/*
 * Wraps the library's SMTP response exception and exposes its response code and message. Both
 * getters read from the wrapped instance on each access, and the base exception message stays the
 * default one.
 */
using System;

namespace CYLATRO.Mailing
{
    public class SmtpResponseException : Exception
    {
        private readonly global::Limilabs.Client.SMTP.SmtpResponseException _internalException;

        public SmtpResponseException(global::Limilabs.Client.SMTP.SmtpResponseException ex)
        {
            _internalException = ex;
        }

        public int ResponseCode
        {
            get { return _internalException.Response.Code; }
        }

        public string ResponseMessage
        {
            get { return _internalException.Response.Message; }
        }
    }
}
