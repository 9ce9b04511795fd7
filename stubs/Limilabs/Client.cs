// Stand-in for Limilabs Mail.dll (Limilabs.Client), which no registry here serves; MailKit's clients call it back.
using System;
using System.Net.Security;
using System.Security.Authentication;

namespace Limilabs.Client
{
    public class ServerCertificateValidateEventArgs : EventArgs
    {
        public bool IsValid { get; set; }
    }

    public class SSLConfiguration
    {
        public event EventHandler<ServerCertificateValidateEventArgs> ServerCertificateValidate;

        public bool CheckCertificateRevocation { get; set; } = true;

        public SslProtocols EnabledSslProtocols { get; set; } = SslProtocols.None;

        internal bool Validate(object sender, SslPolicyErrors errors)
        {
            var args = new ServerCertificateValidateEventArgs { IsValid = errors == SslPolicyErrors.None };
            ServerCertificateValidate?.Invoke(sender, args);
            return args.IsValid;
        }
    }
}
