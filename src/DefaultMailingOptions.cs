/*
 * Holds a Bcc value and a sender address that are set once through the constructor and can then
 * only be read.
 */
namespace CYLATRO.Mailing
{
    public class DefaultMailingOptions
    {
        private readonly string _absender;

        private readonly string _bcc;

        public DefaultMailingOptions(string bcc, string absender)
        {
            _bcc = bcc;
            _absender = absender;
        }

        public string Absender
        {
            get { return _absender; }
        }

        public string Bcc
        {
            get { return _bcc; }
        }
    }
}
