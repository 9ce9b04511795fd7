// Stand-in for Limilabs Mail.dll (Limilabs.Client.IMAP), which no registry here serves; it hands the work on to
// MailKit's ImapClient.
using System;
using System.Collections.Generic;
using System.Linq;
using Limilabs.Mail;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;

namespace Limilabs.Client.IMAP
{
    public enum ImapExtension
    {
        XList,
        SpecialUse
    }

    public enum FolderFlag
    {
        Sent
    }

    public class FolderInfo
    {
        internal FolderInfo(string name, IList<FolderFlag> flags)
        {
            Name = name;
            Flags = flags;
        }

        public string Name { get; }

        public IList<FolderFlag> Flags { get; }
    }

    public class CommonFolders
    {
        public CommonFolders(IEnumerable<FolderInfo> folders)
        {
            Sent = folders.FirstOrDefault(folder => folder.Flags.Contains(FolderFlag.Sent));
        }

        public FolderInfo Sent { get; }
    }

    public class Imap : IDisposable
    {
        private readonly ImapClient _client = new ImapClient();

        private string _host;

        private int _port;

        public SSLConfiguration SSLConfiguration { get; } = new SSLConfiguration();

        public void Connect(string host, int port, bool useSsl)
        {
            Open(host, port, useSsl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        // MailKit negotiates STARTTLS only while it connects, so the connection is opened again with it.
        public void StartTLS()
        {
            _client.Disconnect(true);
            Open(_host, _port, SecureSocketOptions.StartTls);
        }

        public void UseBestLogin(string user, string password)
        {
            _client.Authenticate(user, password);
        }

        public List<ImapExtension> SupportedExtensions()
        {
            var extensions = new List<ImapExtension>();
            if (_client.Capabilities.HasFlag(ImapCapabilities.XList))
            {
                extensions.Add(ImapExtension.XList);
            }

            if (_client.Capabilities.HasFlag(ImapCapabilities.SpecialUse))
            {
                extensions.Add(ImapExtension.SpecialUse);
            }

            return extensions;
        }

        public List<FolderInfo> GetFolders()
        {
            return _client.GetFolders(_client.PersonalNamespaces[0])
                .Select(folder => new FolderInfo(folder.FullName,
                    folder.Attributes.HasFlag(FolderAttributes.Sent) ? new List<FolderFlag> { FolderFlag.Sent } : new List<FolderFlag>()))
                .ToList();
        }

        public void UploadMessage(FolderInfo folder, IMail mail)
        {
            _client.GetFolder(folder.Name).Append(((MimeMail)mail).Message);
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
    }
}
