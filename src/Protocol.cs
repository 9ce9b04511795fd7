/*
 * Names the mail protocol a mailbox uses, with Unknown as the zero default.
 */
namespace CYLATRO.Mailing
{
    public enum Protocol
    {
        Unknown = 0,
        Pop3,
        Imap,
        Smtp
    }
}
