/*
 * Turns a failed SMTP send result into a solvable exception with a fixed title. Its description
 * lists general errors and rejected recipients as "code - message" lines, and the raw result is
 * kept for callers.
 */
using System;
using System.Linq;
using CYLATRO.Shared.Exceptions;
using Limilabs.Client.SMTP;

namespace CYLATRO.Mailing
{
    public class SendMessageException : SolvableException
    {
        public readonly ISendMessageResult Result;

        public SendMessageException(ISendMessageResult result) : base("E-Mail konnte nicht gesendet werden.", GetMessageResult(result))
        {
            Result = result;
        }

        private static string GetMessageResult(ISendMessageResult result)
        {
            // Stays empty when the result carries neither general errors nor rejected recipients.
            var messageResult = "";

            if (result.GeneralErrors.Any())
            {
                messageResult += string.Join(Environment.NewLine, result.GeneralErrors.Select(FormatResponse));
            }

            if (result.RejectedRecipientsErrors.Any())
            {
                messageResult += "Fehlgeschlagene Empfänger: " + string.Join(Environment.NewLine,
                                     result.RejectedRecipientsErrors.Select(
                                         rec => $"{rec.Key} : {FormatResponse(rec.Value)}"));
            }

            return messageResult;
        }

        private static string FormatResponse(SmtpResponse response)
        {
            return $"{response.Code} - {response.Message}";
        }
    }
}
