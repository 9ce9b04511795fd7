// Stand-in for Limilabs Mail.dll (Limilabs.Client), which no registry here serves; MailKit's clients call it back.
using System;
using System.Net.Security;
using System.Security.Authentication;
using MailKit;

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

        // Hands these settings to a MailKit client before it connects; sender is the stand-in's client.
        internal void ApplyTo(MailService client, object sender)
        {
            client.CheckCertificateRevocation = CheckCertificateRevocation;
            client.SslProtocols = EnabledSslProtocols;
            client.ServerCertificateValidationCallback = (s, certificate, chain, errors) => Validate(sender, errors);
        }

        internal bool Validate(object sender, SslPolicyErrors errors)
        {
            var args = new ServerCertificateValidateEventArgs { IsValid = errors == SslPolicyErrors.None };
            ServerCertificateValidate?.Invoke(sender, args);
            return args.IsValid;
        }
    }
}
