// Stand-in for Limilabs Mail.dll (Limilabs.Mail.Headers), which no registry here serves; it hands the work on to MimeKit.
using System.Collections.Generic;
using System.Linq;
using MimeKit;

namespace Limilabs.Mail.Headers
{
    public abstract class MailAddress
    {
        public abstract IList<MailBox> GetMailboxes();
    }

    public class MailBox : MailAddress
    {
        public MailBox(string address, string name)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; }

        public string Name { get; }

        public override IList<MailBox> GetMailboxes()
        {
            return new List<MailBox> { this };
        }
    }

    public class MailGroup : MailAddress
    {
        private readonly IList<MailBox> _members;

        public MailGroup(string name, IList<MailBox> members)
        {
            Name = name;
            _members = members;
        }

        public string Name { get; }

        public override IList<MailBox> GetMailboxes()
        {
            return _members;
        }
    }

    public class MailAddressParser
    {
        public MailAddress ParseOne(string text)
        {
            var addresses = Parse(text);
            if (addresses.Count != 1 || addresses[0].GetMailboxes().Any(box => !box.Address.Contains("@")))
            {
                throw new ParseException($"'{text}' ist keine einzelne gültige Adresse.", 0, 0);
            }

            return addresses[0];
        }

        public IList<MailAddress> Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new List<MailAddress>();
            }

            return InternetAddressList.Parse(text).Select(FromMimeKit).ToList();
        }

        private static MailAddress FromMimeKit(InternetAddress address)
        {
            return address is GroupAddress group
                ? new MailGroup(group.Name, group.Members.Mailboxes.Select(box => new MailBox(box.Address, box.Name)).ToList())
                : new MailBox(((MailboxAddress)address).Address, address.Name);
        }
    }

    public sealed class ContentType
    {
        private ContentType(MimeKit.ContentType value)
        {
            Value = value;
        }

        internal MimeKit.ContentType Value { get; }

        public static ContentType Parse(string text)
        {
            return new ContentType(MimeKit.ContentType.Parse(text));
        }
    }
}
