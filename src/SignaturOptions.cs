/*
 * Read-only settings for three signing paths, each with its own on/off flag. The portal path has a
 * user name, password, customer number, verification value and path. The command path has a file
 * name and parameters. S/MIME has certificate bytes and a password. Every value is set once in the
 * constructor and returned by a getter with no checks, so a flag being false does not stop its
 * data being read, and data may be null while its flag is true.
 */
namespace CYLATRO.Mailing
{
    public class SignaturOptions
    {
        private readonly bool _isSigBefehlAktiv;
        private readonly bool _isSigPortalAktiv;
        private readonly bool _istSmimeAktiv;
        private readonly string _sigBefehlDateiname;
        private readonly string _sigBefehlParameter;
        private readonly string _sigPortalKdNummer;
        private readonly string _sigPortalNutzername;
        private readonly string _sigPortalPasswort;
        private readonly string _sigPortalPfad;
        private readonly int _sigPortalVerifizierung;
        private readonly string _smimePasswort;
        /// <summary>
        /// The array reference passed in is stored and returned as is, so changes made to the array
        /// elsewhere show through SmimeZertifikatData.
        /// </summary>
        private readonly byte[] _smimeZertifikatData;

        /// <summary>
        /// Parameters come grouped by signing path in the order portal, command, S/MIME, each group
        /// led by its flag; mixing up two arguments of the same type, such as the portal user name
        /// and password, would not cause a compile error.
        /// </summary>
        public SignaturOptions(bool isSigPortalAktiv, string sigPortalNutzername, string sigPortalPasswort,
            string sigPortalKdNummer, int sigPortalVerifizierung, string sigPortalPfad,
            bool isSigBefehlAktiv, string sigBefehlDateiname, string sigBefehlParameter, bool istSmimeAktiv,
            byte[] smimeZertifikatData, string smimePasswort)
        {
            _isSigPortalAktiv = isSigPortalAktiv;
            _sigPortalNutzername = sigPortalNutzername;
            _sigPortalPasswort = sigPortalPasswort;
            _sigPortalKdNummer = sigPortalKdNummer;
            _sigPortalVerifizierung = sigPortalVerifizierung;
            _sigPortalPfad = sigPortalPfad;

            _isSigBefehlAktiv = isSigBefehlAktiv;
            _sigBefehlDateiname = sigBefehlDateiname;
            _sigBefehlParameter = sigBefehlParameter;

            _istSmimeAktiv = istSmimeAktiv;
            _smimeZertifikatData = smimeZertifikatData;
            _smimePasswort = smimePasswort;
        }

        /// <summary>
        /// True when the portal path is switched on; the portal fields below are stored regardless
        /// of this value.
        /// </summary>
        public bool IsSigPortalAktiv
        {
            get { return _isSigPortalAktiv; }
        }

        public string SigPortalNutzername
        {
            get { return _sigPortalNutzername; }
        }

        public string SigPortalPasswort
        {
            get { return _sigPortalPasswort; }
        }

        public string SigPortalKdNummer
        {
            get { return _sigPortalKdNummer; }
        }

        public int SigPortalVerifizierung
        {
            get { return _sigPortalVerifizierung; }
        }

        public string SigPortalPfad
        {
            get { return _sigPortalPfad; }
        }

        /// <summary>
        /// True when the command path is switched on; the command file name and parameters are
        /// stored regardless.
        /// </summary>
        public bool IsSigBefehlAktiv
        {
            get { return _isSigBefehlAktiv; }
        }

        public string SigBefehlDateiname
        {
            get { return _sigBefehlDateiname; }
        }

        public string SigBefehlParameter
        {
            get { return _sigBefehlParameter; }
        }

        /// <summary>
        /// True when S/MIME is switched on; the certificate bytes and password are stored
        /// regardless.
        /// </summary>
        public bool IstSmimeAktiv
        {
            get { return _istSmimeAktiv; }
        }

        public byte[] SmimeZertifikatData
        {
            get { return _smimeZertifikatData; }
        }

        public string SmimePasswort
        {
            get { return _smimePasswort; }
        }
    }
}
