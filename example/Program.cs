using System;
using System.Linq;

namespace CYLATRO.Mailing.Example
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 9)
            {
                Console.WriteLine("usage: server port Keine|StartTls|Ssl|FakeStartTls|FakeSsl user password sender recipients subject text [files...]");
                return 2;
            }

            var reported = false;
            try
            {
                var builder = new MailBuilder { Subject = args[7] };
                builder.AddSenderFromString(args[5]);
                builder.AddTOFromString(args[6]);
                builder.AddBodyPlainText(args[8]);
                builder.AddAttachment(args.Skip(9));

                var message = new MailMessage(builder, args[7]);
                message.Sent += (sender, e) =>
                {
                    reported = true;
                    Console.WriteLine(e.Error == null ? "sent" : e.Error.Message);
                };

                var typ = Enum.Parse<VerschluesselungsTyp>(args[2]);
                using (var mailer = new Mailer(new PostfachOptions(args[3], args[4], int.Parse(args[1]), typ, args[0])))
                {
                    mailer.Send(message);
                }

                return 0;
            }
            catch (Exception ex)
            {
                if (!reported)
                {
                    Console.WriteLine(ex.Message);
                }

                return 1;
            }
        }
    }
}
