// Stand-in for Limilabs Mail.dll (Limilabs.Client.SMTP), which no registry here serves; it hands the work on to
// MailKit's SmtpClient.
using System;
using System.Collections.Generic;
using Limilabs.Mail;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace Limilabs.Client.SMTP
{
    public enum SendMessageStatus
    {
        Success,
        Failure
    }

    public class SmtpResponse
    {
        public SmtpResponse(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }

        public string Message { get; }
    }

    public class SmtpResponseException : Exception
    {
        public SmtpResponseException(SmtpResponse response) : base($"{response.Code} {response.Message}")
        {
            Response = response;
        }

        public SmtpResponse Response { get; }
    }

    public interface ISendMessageResult
    {
        SendMessageStatus Status { get; }

        IList<SmtpResponse> GeneralErrors { get; }

        IDictionary<string, SmtpResponse> RejectedRecipientsErrors { get; }
    }

    public class Smtp : IDisposable
    {
        private readonly Client _client = new Client();

        private string _host;

        private int _port;

        public SSLConfiguration SSLConfiguration { get; } = new SSLConfiguration();

        public bool Connected
        {
            get { return _client.IsConnected; }
        }

        public void Connect(string host, int port)
        {
            Open(host, port, SecureSocketOptions.None);
        }

        public void ConnectSSL(string host, int port)
        {
            Open(host, port, SecureSocketOptions.SslOnConnect);
        }

        // MailKit negotiates STARTTLS only while it connects, so the connection is opened again with it.
        public void StartTLS()
        {
            _client.Disconnect(true);
            Open(_host, _port, SecureSocketOptions.StartTls);
        }

        public void UseBestLogin(string user, string password)
        {
            Run(() => _client.Authenticate(user, password));
        }

        public void Login(string user, string password)
        {
            Run(() => _client.Authenticate(new SaslMechanismLogin(user, password)));
        }

        public ISendMessageResult SendMessage(IMail mail)
        {
            var result = new SendMessageResult();
            _client.Rejected = result.RejectedRecipientsErrors;
            try
            {
                _client.Send(((MimeMail)mail).Message);
            }
            catch (SmtpCommandException ex) when (ex.ErrorCode != SmtpErrorCode.RecipientNotAccepted || result.RejectedRecipientsErrors.Count == 0)
            {
                result.GeneralErrors.Add(new SmtpResponse((int)ex.StatusCode, ex.Message));
            }
            catch (SmtpCommandException)
            {
                // no recipient took the mail; each refusal stands in RejectedRecipientsErrors
            }

            return result;
        }

        public void Close()
        {
            _client.Disconnect(true);
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private void Open(string host, int port, SecureSocketOptions options)
        {
            _host = host;
            _port = port;
            SSLConfiguration.ApplyTo(_client, this);
            _client.Connect(host, port, options);
        }

        private static void Run(Action command)
        {
            try
            {
                command();
            }
            catch (AuthenticationException ex) when (ex.InnerException is SmtpCommandException inner)
            {
                throw new SmtpResponseException(new SmtpResponse((int)inner.StatusCode, inner.Message));
            }
        }

        private sealed class Client : SmtpClient
        {
            public IDictionary<string, SmtpResponse> Rejected { get; set; }

            protected override void OnRecipientNotAccepted(MimeMessage message, MailboxAddress mailbox, MailKit.Net.Smtp.SmtpResponse response)
            {
                Rejected[mailbox.Address] = new SmtpResponse((int)response.StatusCode, response.Response);
            }
        }

        private sealed class SendMessageResult : ISendMessageResult
        {
            public SendMessageStatus Status
            {
                get { return GeneralErrors.Count == 0 && RejectedRecipientsErrors.Count == 0 ? SendMessageStatus.Success : SendMessageStatus.Failure; }
            }

            public IList<SmtpResponse> GeneralErrors { get; } = new List<SmtpResponse>();

            public IDictionary<string, SmtpResponse> RejectedRecipientsErrors { get; } = new Dictionary<string, SmtpResponse>();
        }
    }
}
