/*
 * Bundles SMTP user name, password, port and encryption type into a read-only settings object. The
 * server host is not passed in but derived from a company e-mail address.
 */
using System.ComponentModel;
using System.Linq;

namespace CYLATRO.Mailing
{
    [ImmutableObject(true)]
    public class EmailEinstellungen
    {
        public EmailEinstellungen(string nutzerNameSmtp, string passwordSmtp, string firmaEmail, int portSmtp,
            VerschluesselungsTyp security)
        {
            NutzernameSmtp = nutzerNameSmtp;
            PasswordSmtp = passwordSmtp;
            ServerSmtp = GetServername(firmaEmail);
            PortSmtp = portSmtp;
            Security = security;
        }

        public string NutzernameSmtp { get; private set; }

        public string ServerSmtp { get; private set; }

        public int PortSmtp { get; private set; }

        public VerschluesselungsTyp Security { get; private set; }

        public string PasswordSmtp { get; private set; }

        private static string GetServername(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return "mail.example.de";
            }

            return $"mail.{emailAddress.Split('@').LastOrDefault() ?? string.Empty}";
        }
    }
}
