/*
 * Wraps a signing failure, naming the affected file in the message and keeping the cause as the
 * inner exception.
 */
using System;

namespace CYLATRO.Mailing.Signatur
{
    public class SignaturException : Exception
    {
        public SignaturException(string cFileName, Exception innerException)
            : base($"Fehler beim Signieren von {cFileName}", innerException)
        {
        }
    }
}
