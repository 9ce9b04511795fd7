/*
 * Writes the mail library's license status and license file path to the trace output.
 */
using System.Diagnostics;
using Limilabs.Mail.Licensing;

namespace CYLATRO.Mailing
{
	public static class License
	{
        public static void LogLicense()
        {
	        Trace.WriteLine($"Mail.dll license status: {LicenseHelper.GetLicenseStatus()} - license file: {LicenseHelper.GetLicensePath()}");
        }
	}
}
