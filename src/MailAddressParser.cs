/*
 * Checks whether a string parses as a single mail address, returning false instead of letting any
 * parser exception escape.
 */
namespace CYLATRO.Mailing
{
	public static class MailAddressParser
	{
        public static bool TryParse(string address)
        {
            try
            {
                new global::Limilabs.Mail.Headers.MailAddressParser().ParseOne(address);
            }
            catch
            {
                return false;
            }

            return true;
        }
	}
}
