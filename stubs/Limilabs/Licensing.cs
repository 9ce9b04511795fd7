// Stand-in for Limilabs Mail.dll (Limilabs.Mail.Licensing), which no registry here serves. It holds no key and
// never answers that a licence is valid.
using System;
using System.IO;

namespace Limilabs.Mail.Licensing
{
    public enum LicenseStatus
    {
        NoLicenseFile,
        Invalid
    }

    public static class LicenseHelper
    {
        public static string GetLicensePath()
        {
            return Path.Combine(AppContext.BaseDirectory, "MailLicense.xml");
        }

        public static LicenseStatus GetLicenseStatus()
        {
            return File.Exists(GetLicensePath()) ? LicenseStatus.Invalid : LicenseStatus.NoLicenseFile;
        }
    }
}
