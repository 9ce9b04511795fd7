/*
 * A solvable exception for a mail without recipients. Each constructor forwards its title,
 * description, help link and inner exception to SolvableException.
 */
using System;
using CYLATRO.Shared.Exceptions;

namespace CYLATRO.Mailing
{
    public class NoRecipientsException : SolvableException
    {
        /// <summary>
        /// This form fixes the title to the no-recipient text and treats its single argument as the
        /// description.
        /// </summary>
        public NoRecipientsException(string cDescription)
            : base("Kein Mailempfänger vorhanden", cDescription)
        {
        }

        public NoRecipientsException(string cTitle, string cDescription)
            : base(cTitle, cDescription)
        {
        }

        public NoRecipientsException(string cTitle, string cDescription, Exception innerException)
            : base(cTitle, cDescription, innerException)
        {
        }

        public NoRecipientsException(string cTitle, string cDescription, string cHelpLink)
            : base(cTitle, cDescription, cHelpLink)
        {
        }

        public NoRecipientsException(string cTitle, string cDescription, string cHelpLink, Exception innerException)
            : base(cTitle, cDescription, cHelpLink, innerException)
        {
        }
    }
}
