using System;

namespace CYLATRO.Shared.Exceptions
{
    public class SolvableException : Exception
    {
        public SolvableException(string cTitle, string cDescription)
            : this(cTitle, cDescription, null, null)
        {
        }

        public SolvableException(string cTitle, string cDescription, Exception innerException)
            : this(cTitle, cDescription, null, innerException)
        {
        }

        public SolvableException(string cTitle, string cDescription, string cHelpLink)
            : this(cTitle, cDescription, cHelpLink, null)
        {
        }

        public SolvableException(string cTitle, string cDescription, string cHelpLink, Exception innerException)
            : base(cDescription, innerException)
        {
            Title = cTitle;
            HelpLink = cHelpLink;
        }

        public string Title { get; }
    }
}
