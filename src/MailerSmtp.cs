/*
 * Manages one SMTP session at a time for the given mailbox options. Connect creates a new Smtp
 * client, opens it with the encryption mode chosen by VerschluesselungsTyp and logs in. Send
 * assigns a message id, sends, and turns a non-success result into SendMessageException. After a
 * successful send it can also upload a copy to an IMAP Sent folder. Disconnect closes and drops
 * the client. IsConnected is the state shared between these steps, and exceptions leaving Send get
 * the connection URL, with the password masked, attached as debug information.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using CYLATRO.Shared.Extensions;
using Limilabs.Client;
using Limilabs.Client.IMAP;
using Limilabs.Client.SMTP;
using IMail = Limilabs.Mail.IMail;

namespace CYLATRO.Mailing
{
    internal class MailerSmtp : IDisposable
    {
        private readonly string _nutzername;

        private readonly string _passwort;

        private readonly int _port;

        private readonly VerschluesselungsTyp _security;

        private readonly string _server;

        /// <summary>
        /// A new client is created on each Connect and set back to null by TryClose, so null means
        /// no open session.
        /// </summary>
        private Smtp _smtp;

        /// <summary>
        /// Copies the connection values once; the connection itself is opened only by Connect.
        /// </summary>
        public MailerSmtp(PostfachOptions options)
        {
            IsConnected = false;
            _server = options.Server;
            _port = options.Port;
            _security = options.Security;

            _nutzername = options.Nutzername;
            _passwort = options.Passwort;
        }

        /// <summary>
        /// Set by Login when it succeeds or is skipped, and cleared by TryClose; SendMessage
        /// returns without sending while it is false.
        /// </summary>
        public bool IsConnected { get; private set; }

        #region IDisposable

        public void Dispose()
        {
            Disconnect();
        }

        #endregion

        private static void SslConfigurationOnServerCertificateValidate(object sender, ServerCertificateValidateEventArgs args)
        {
            args.IsValid = true;
        }

        /// <summary>
        /// Maps each encryption type to a scheme-like label used only in the debug URL built by
        /// AddDebugInformation.
        /// </summary>
        private static string NiceName(VerschluesselungsTyp security)
        {
            switch (security)
            {
                case VerschluesselungsTyp.Keine:
                    return "plain";
                case VerschluesselungsTyp.FakeSsl:
                    return "fakessl";
                case VerschluesselungsTyp.FakeStartTls:
                    return "fakestarttls";
                case VerschluesselungsTyp.Ssl:
                    return "ssl";
                case VerschluesselungsTyp.StartTls:
                    return "starttls";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Wraps the send so any exception gets the masked connection URL attached before it
        /// propagates.
        /// </summary>
        internal void Send(IMail message, PostfachOptions imapPostfachToSaveMailIn)
        {
            ExecuteAndAddDebugInformation(() => { SendMessage(message, imapPostfachToSaveMailIn); });
        }

        internal void Connect()
        {
            if (_smtp != null && _smtp.Connected)
            {
                IsConnected = false;
            }

            // An existing client is always torn down before a new one is configured, whether or
            // not it is still connected.
            if (_smtp != null)
            {
                Disconnect();
            }

            ConfigureSmtpConnection();

            Login();
        }

        /// <summary>
        /// Returns without work when no client exists, so calling it again after TryClose does
        /// nothing.
        /// </summary>
        internal void Disconnect()
        {
            if (_smtp == null)
            {
                return;
            }

            TryClose();
        }

        private void SendMessage(IMail message, PostfachOptions imapPostfachToSaveMailIn)
        {
            if (IsConnected == false)
            {
                return;
            }

            // The server name becomes the domain of the id only when it contains a dot, for
            // example "<guid>@smtp.firma.de". Otherwise the message id is left as it is.
            if (_server.Contains("."))
            {
                message.MessageID = Guid.NewGuid() + "@" + _server; // generate a unique message id
            }

            // Send the message
            var result = _smtp.SendMessage(message);

            // Any non-success status becomes a SendMessageException carrying the result, so the
            // IMAP upload below runs only after a successful send.
            if (result.Status != SendMessageStatus.Success)
            {
                throw new SendMessageException(result);
            }

            if (result.Status == SendMessageStatus.Success && imapPostfachToSaveMailIn != null)
            {
                UploadMessageToImapSentFolder(message, imapPostfachToSaveMailIn);
            }
        }

        // hackfix to save mail in mail provider sent folder
        private void UploadMessageToImapSentFolder(IMail message, PostfachOptions imapPostfachToSaveMailIn)
		{
		    try
		    {
		        using (var imap = new Imap())
		        {
		            // The IMAP mailbox uses its own encryption setting, independent of the SMTP
		            // one.
		            var security = imapPostfachToSaveMailIn.Security;
		            if (security == VerschluesselungsTyp.FakeSsl || security == VerschluesselungsTyp.FakeStartTls)
		            {
		                imap.SSLConfiguration.CheckCertificateRevocation = false;
		                imap.SSLConfiguration.ServerCertificateValidate += SslConfigurationOnServerCertificateValidate;
		            }

		            // Ssl and FakeSsl connect with implicit SSL. The StartTls variants connect in
		            // plain text and upgrade right after.
		            imap.Connect(imapPostfachToSaveMailIn.Server, imapPostfachToSaveMailIn.Port, security.IsSsl());
		            if (security == VerschluesselungsTyp.StartTls || security == VerschluesselungsTyp.FakeStartTls)
		            {
		                imap.StartTLS();
		            }

		            imap.UseBestLogin(imapPostfachToSaveMailIn.Nutzername, imapPostfachToSaveMailIn.Passwort);
		            var extensions = imap.SupportedExtensions();

		            // When the server supports XLIST or SPECIAL-USE, CommonFolders picks the Sent
		            // folder. Otherwise the first folder flagged as Sent is used, and when no such
		            // folder exists no copy is uploaded.
		            if (extensions.Contains(ImapExtension.XList) || extensions.Contains(ImapExtension.SpecialUse))
		            {
		                var sentFolder = new CommonFolders(imap.GetFolders()).Sent;
		                if (sentFolder != null)
		                {
		                    imap.UploadMessage(sentFolder, message);
		                }
		            }
		            else
		            {
		                var sentFolder = imap.GetFolders()
		                    .FirstOrDefault(folder => folder.Flags.Contains(FolderFlag.Sent));
		                if (sentFolder != null)
		                {
		                    imap.UploadMessage(sentFolder, message);
		                }
		            }

		            imap.Close();
		        }
		    }
		    catch (Exception)
		    {
                // who cares...
		    }
		}

        /// <summary>
        /// Without a user name the connection counts as established with no authentication.
        /// </summary>
        private void Login()
        {
            if (string.IsNullOrEmpty(_nutzername))
            {
                IsConnected = true;
                return;
            }

            TryUseBestLogin();
        }

        /// <summary>
        /// Tries the library's best available mechanism first and falls back to plain SMTP LOGIN.
        /// </summary>
        private void TryUseBestLogin()
        {
            try
            {
                // use best login mechanism
                BestLogin();
            }
            catch (Exception ex)
            {
                TrySmtpLogin(ex);
            }
        }

	    private void TrySmtpLogin(Exception bestLoginException)
	    {
		    try
		    {
			    // use SMTP LOGIN
			    SmtpLogin();
		    }
		    catch
		    {
			    // When the fallback also fails, the connection is torn down and the first login
			    // error is rethrown, so callers see why the preferred mechanism failed.
			    Disconnect();

			    throw bestLoginException;
		    }
	    }

	    private void SmtpLogin()
        {
            _smtp.Login(_nutzername, _passwort);
            IsConnected = true;
        }

        private void BestLogin()
        {
            _smtp.UseBestLogin(_nutzername, _passwort);
            IsConnected = true;
        }

        /// <summary>
        /// Each call replaces the client. An enum value not listed below throws
        /// NotSupportedException after the new client has already been created.
        /// </summary>
        private void ConfigureSmtpConnection()
        {
            _smtp = new Smtp();

            switch (_security)
            {
                case VerschluesselungsTyp.Keine:
                    ConnectWithoutCryptographicProtocols();
                    break;
                case VerschluesselungsTyp.Ssl:
                    // Implicit SSL with the library's default protocol settings; SetSslProtocols
                    // is not applied in this mode.
                    _smtp.ConnectSSL(_server, _port);
                    break;
                case VerschluesselungsTyp.FakeSsl:
                    ConnectWithFakeSslCryptographicProtocols();
                    break;
                case VerschluesselungsTyp.StartTls:
                    ConnectWithStarttlsCryptographicProtocols();
                    break;
                case VerschluesselungsTyp.FakeStartTls:
                    ConnectWithFakeStarttlsCryptographicProtocols();
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        private void ConnectWithoutCryptographicProtocols()
        {
            _smtp.SSLConfiguration.CheckCertificateRevocation = false; 
            _smtp.SSLConfiguration.ServerCertificateValidate += SslConfigurationOnServerCertificateValidate;
            // Opens a plain connection with no TLS upgrade.
            _smtp.Connect(_server, _port);
        }

        /// <summary>
        /// Like the Ssl mode this opens with implicit SSL, but it first applies the custom
        /// certificate handler and the protocol limits from SetSslProtocols.
        /// </summary>
        private void ConnectWithFakeSslCryptographicProtocols()
        {
            _smtp.SSLConfiguration.CheckCertificateRevocation = false;
            _smtp.SSLConfiguration.ServerCertificateValidate += SslConfigurationOnServerCertificateValidate;
            SetSslProtocols();
            _smtp.ConnectSSL(_server, _port);
        }

        /// <summary>
        /// Connects on the plain port and then upgrades; the protocol limits must be set before
        /// StartTLS so they apply to the handshake.
        /// </summary>
        private void ConnectWithStarttlsCryptographicProtocols()
        {
            SetSslProtocols();
            _smtp.Connect(_server, _port);
            _smtp.StartTLS();
        }

        private void ConnectWithFakeStarttlsCryptographicProtocols()
        {
            _smtp.SSLConfiguration.CheckCertificateRevocation = false;
            _smtp.SSLConfiguration.ServerCertificateValidate += SslConfigurationOnServerCertificateValidate;
            SetSslProtocols();
            _smtp.Connect(_server, _port);
            _smtp.StartTLS();
        }

        /// <summary>
        /// Limits the TLS handshake to TLS 1.1 and 1.2.
        /// </summary>
        private void SetSslProtocols()
        {
            _smtp.SSLConfiguration.EnabledSslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12;
        }

        /// <summary>
        /// Anything Close throws is only traced. The finally block always clears the client and the
        /// connected flag, so the next Connect starts fresh.
        /// </summary>
        private void TryClose()
        {
            try
            {
                Close();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(string.Format("Fehler beim Beenden der SMTP-Verbindung: {0}", exception.Message));
            }
            finally
            {
	            _smtp?.Dispose();
    
	            _smtp = null;
                IsConnected = false;
            }
        }

        /// <summary>
        /// Sends the close command only while the client reports a live connection, then disposes
        /// it.
        /// </summary>
        private void Close()
        {
            if (_smtp.Connected)
            {
                _smtp.Close();
            }

            _smtp.Dispose();
        }

        private void AddDebugInformation(Exception exception)
        {
            exception.AddDebugInformation("URL:",
                $"{NiceName(_security)}://{_nutzername}:{Regex.Replace(_passwort, ".", "*")}@{_server}:{_port}");
        }

        /// <summary>
        /// Rethrows the same exception object after adding the URL, so the original stack trace is
        /// kept.
        /// </summary>
        private void ExecuteAndAddDebugInformation(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                AddDebugInformation(ex);

                throw;
            }
        }

        /// <summary>
        /// Runs Disconnect if the object is collected without Dispose having been called.
        /// </summary>
        ~MailerSmtp()
        {
            Dispose();
        }
    }
}
