/*
 * Applies a signature to a mail while it is still being built.
 */
namespace CYLATRO.Mailing.Signatur
{
    public interface IMailSigner
    {
        void Sign(MailBuilder mailBuilder);
    }
}
