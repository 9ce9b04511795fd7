/*
 * IsSsl returns true for Ssl and FakeSsl, the modes that connect with implicit SSL, and false for
 * all others.
 */
namespace CYLATRO.Mailing
{
    public static class VerschluesselungsTypExtensions
    {
        public static bool IsSsl(this VerschluesselungsTyp typ)
        {
            return typ == VerschluesselungsTyp.Ssl || typ == VerschluesselungsTyp.FakeSsl;
        }
    }
}
