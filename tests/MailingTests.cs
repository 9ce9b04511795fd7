using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Limilabs.Mail.Licensing;
using MimeKit;
using MimeKit.Cryptography;
using Xunit;

namespace CYLATRO.Mailing.Tests
{
    // Runs against the mail servers that tests/run starts; their ports and folders come in environment variables.
    public class MailingTests
    {
        private const string Host = "127.0.0.1";

        private static int Port(string name) => int.Parse(Environment.GetEnvironmentVariable(name));

        private static MimeMessage Received(string subject) => Directory.GetFiles(Environment.GetEnvironmentVariable("MAIL_DIR"))
            .Select(file => MimeMessage.Load(file)).Single(mail => mail.Subject == subject);

        private static MailBuilder Builder(string subject, string to)
        {
            var builder = new MailBuilder { Subject = subject };
            builder.AddSenderFromString("absender@example.de");
            builder.AddTOFromString(to);
            builder.AddBodyPlainText("Hallo");
            return builder;
        }

        private static MailMessageSentEventArgs Send(MailBuilder builder, VerschluesselungsTyp typ, int port,
            string user = "tester", string password = "secret", PostfachOptions imap = null)
        {
            var message = new MailMessage(builder, "Test");
            MailMessageSentEventArgs sent = null;
            message.Sent += (sender, args) => sent = args;
            using (var mailer = new Mailer(new PostfachOptions(user, password, port, typ, Host)))
            {
                mailer.Send(message, imap);
            }

            return sent;
        }

        [Fact]
        public void SendsEveryPartOfTheMail()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "bild.png"), "bild");
            File.WriteAllText(Path.Combine(dir, "zweites.png"), "zweites");
            File.WriteAllText(Path.Combine(dir, "anhang.txt"), "anhang");
            var builder = new MailBuilder { Subject = "Alles " + Guid.NewGuid() };
            builder.AddHtml("<p>Hallo <img src=\"cid:logo\"/></p>");
            builder.AddBodyPlainText("Hallo");
            builder.AddSenderFromStringWithFirma("absender@example.de", "Firma GmbH");
            builder.AddTOFromString("a@example.de, b@example.de");
            builder.AddCCFromString("c@example.de");
            builder.AddBCCFromString("geheim@example.de");
            builder.AddReplyToFromString("antwort@example.de");
            builder.SetMimeData(new byte[] { 1, 2, 3 }, "logo", "image/gif");
            builder.AddAttachment("bild", Path.Combine(dir, "bild.png"));
            builder.AddAttachment("bild", Path.Combine(dir, "zweites.png"));
            builder.AddAttachment(new[] { Path.Combine(dir, "anhang.txt") });

            var sent = Send(builder, VerschluesselungsTyp.Keine, Port("SMTP_PORT"));

            var mail = Received(builder.Subject);
            Assert.Null(sent.Error);
            Assert.Equal("\"Firma GmbH\" <absender@example.de>", mail.From.ToString());
            Assert.Equal(new[] { "a@example.de", "b@example.de" }, mail.To.Mailboxes.Select(box => box.Address));
            Assert.Equal("c@example.de", mail.Cc.ToString());
            Assert.Equal("antwort@example.de", mail.ReplyTo.ToString());
            Assert.Equal("a@example.de, b@example.de, c@example.de, geheim@example.de", mail.Headers["X-Rcpt"]);
            Assert.DoesNotContain("geheim", mail.Headers.Where(h => h.Field != "X-Rcpt").Select(h => h.Value));
            Assert.Matches("^[0-9a-f-]{36}@127.0.0.1$", mail.MessageId);
            Assert.Equal("Hallo", mail.TextBody.Trim());
            Assert.Contains("cid:logo", mail.HtmlBody);
            var parts = mail.BodyParts.OfType<MimePart>().ToList();
            Assert.Equal("image/gif", parts.Single(part => part.ContentId == "logo").ContentType.MimeType);
            Assert.Equal("bild.png", parts.Single(part => part.ContentId == "bild").FileName);
            Assert.Equal("anhang.txt", mail.Attachments.OfType<MimePart>().Single().FileName);
        }

        [Fact]
        public void EncryptionModesAcceptOnlyTrustedCertificatesUnlessFake()
        {
            Assert.True(VerschluesselungsTyp.Ssl.IsSsl() && VerschluesselungsTyp.FakeSsl.IsSsl());
            Assert.False(VerschluesselungsTyp.StartTls.IsSsl() || VerschluesselungsTyp.FakeStartTls.IsSsl());
            foreach (var (typ, port) in new[] { (VerschluesselungsTyp.Keine, "SMTP_PORT"),
                         (VerschluesselungsTyp.FakeStartTls, "SMTP_PORT"), (VerschluesselungsTyp.FakeSsl, "SMTPS_PORT") })
            {
                var builder = Builder(typ + " " + Guid.NewGuid(), "a@example.de");
                Send(builder, typ, Port(port), typ == VerschluesselungsTyp.Keine ? "" : "tester");
                Assert.NotNull(Received(builder.Subject));
            }

            Assert.ThrowsAny<Exception>(() => Send(Builder("x", "a@example.de"), VerschluesselungsTyp.StartTls, Port("SMTP_PORT")));
            Assert.ThrowsAny<Exception>(() => Send(Builder("x", "a@example.de"), VerschluesselungsTyp.Ssl, Port("SMTPS_PORT")));
        }

        [Fact]
        public void WrongPasswordThrowsTheServersRefusal()
        {
            var ex = Assert.Throws<Limilabs.Client.SMTP.SmtpResponseException>(() =>
                Send(Builder("x", "a@example.de"), VerschluesselungsTyp.Keine, Port("SMTP_PORT"), password: "falsch"));

            var response = new SmtpResponseException(ex);
            Assert.Equal(535, response.ResponseCode);
            Assert.Contains("Authentication", response.ResponseMessage);
        }

        [Fact]
        public void NoRecipientThrowsAndFiresSent()
        {
            var message = new MailMessage(Builder("x", ""), "Test");
            Exception error = null;
            message.Sent += (sender, args) => error = args.Error;

            var ex = Assert.Throws<NoRecipientsException>(() => new Mailer(new PostfachOptions("", "", Port("SMTP_PORT"),
                VerschluesselungsTyp.Keine, Host)).Send(message));

            Assert.Same(ex, error);
        }

        [Fact]
        public void RefusedRecipientThrowsWithServerTextAndMaskedUrl()
        {
            var ex = Assert.Throws<SendMessageException>(() =>
                Send(Builder("x", "a@example.de, niemand@refused.example"), VerschluesselungsTyp.Keine, Port("SMTP_PORT")));

            Assert.Contains("Fehlgeschlagene Empfänger: niemand@refused.example : 550 - 5.1.1 Mailbox unavailable", ex.Message);
            Assert.Equal($"plain://tester:******@127.0.0.1:{Port("SMTP_PORT")}", ex.Data["URL:"]);
        }

        [Fact]
        public void FilesTheSentMailInTheImapSentFolder()
        {
            // dovecot takes a login on 127.0.0.2 only over TLS
            foreach (var (typ, host) in new[] { (VerschluesselungsTyp.Keine, Host), (VerschluesselungsTyp.FakeStartTls, "127.0.0.2") })
            {
                var builder = Builder("Abgelegt " + Guid.NewGuid(), "a@example.de");

                Send(builder, VerschluesselungsTyp.Keine, Port("SMTP_PORT"),
                    imap: new PostfachOptions("imapuser", "imapsecret", Port("IMAP_PORT"), typ, host));

                var sent = Path.Combine(Environment.GetEnvironmentVariable("IMAP_HOME"), "Maildir", ".Sent");
                Assert.Contains(Directory.GetFiles(sent, "*", SearchOption.AllDirectories), file => File.ReadAllText(file).Contains(builder.Subject));
            }
        }

        [Fact]
        public void SignedMailVerifies()
        {
            var request = new CertificateRequest("CN=Absender, E=absender@example.de", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            var builder = Builder("Signiert " + Guid.NewGuid(), "a@example.de");
            builder.SignWith(certificate);

            Send(builder, VerschluesselungsTyp.Keine, Port("SMTP_PORT"));

            var signed = Assert.IsType<MultipartSigned>(Received(builder.Subject).Body);
            using (var context = new TemporarySecureMimeContext())
            {
                var signature = signed.Verify(context).Single();
                Assert.True(signature.Verify(true));
                Assert.Equal(certificate.Thumbprint, signature.SignerCertificate.Fingerprint, ignoreCase: true);
            }
        }

        [Fact]
        public void TryParseAcceptsOnlyOneValidAddress()
        {
            Assert.True(MailAddressParser.TryParse("Name <name@example.de>"));
            Assert.False(MailAddressParser.TryParse(""));
            Assert.False(MailAddressParser.TryParse("ohne-domain"));
            Assert.False(MailAddressParser.TryParse("<<kaputt"));
        }

        [Fact]
        public void ServerNameComesFromTheCompanyAddress()
        {
            Assert.Equal("mail.firma.de", new EmailEinstellungen("u", "p", "info@firma.de", 25, VerschluesselungsTyp.Keine).ServerSmtp);
            Assert.Equal("mail.example.de", new EmailEinstellungen("u", "p", " ", 25, VerschluesselungsTyp.Keine).ServerSmtp);
        }

        [Fact]
        public void LogLicenseWritesStatusAndPathToTrace()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            License.LogLicense();
            Trace.Listeners.Remove(listener);

            Assert.Contains($"{LicenseStatus.NoLicenseFile} - license file: {LicenseHelper.GetLicensePath()}", writer.ToString());
        }
    }
}
