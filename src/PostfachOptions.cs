/*
 * Immutable connection settings for one mailbox: user name, password, port, encryption type,
 * server and e-mail address. MailerSmtp reads these both for the SMTP session and for the IMAP
 * Sent-folder upload.
 */
namespace CYLATRO.Mailing
{
    public class PostfachOptions
    {
        private readonly string _nutzername;

        private readonly string _passwort;

        private readonly int _port;

        private readonly VerschluesselungsTyp _security;

        private readonly string _server;

        private readonly string _emailAdresse;

        public PostfachOptions(string nutzername, string passwort, int port, VerschluesselungsTyp security, string server)
            : this(nutzername, passwort, port, security, server, nutzername)
        {
        }

        /// <summary>
        /// All values are stored as given, without validation, and can only be read afterwards.
        /// </summary>
        public PostfachOptions(string nutzername, string passwort, int port, VerschluesselungsTyp security, string server, string emailAdresse)
        {
            _nutzername = nutzername;
            _passwort = passwort;
            _port = port;
            _security = security;
            _server = server;
            _emailAdresse = emailAdresse;
        }

        public string Server
        {
            get { return _server; }
        }

        public VerschluesselungsTyp Security
        {
            get { return _security; }
        }

        public int Port
        {
            get { return _port; }
        }

        public string Passwort
        {
            get { return _passwort; }
        }

        public string Nutzername
        {
            get { return _nutzername; }
        }

        public string EmailAdresse
        {
	        get
	        {
		        return _emailAdresse;
	        }
        }

        public Protocol Protokoll { get; }
    }
}
