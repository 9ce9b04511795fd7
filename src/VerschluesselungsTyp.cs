/*
 * Encryption modes for mail connections; Keine is the zero default and every member has a fixed
 * number.
 */
namespace CYLATRO.Mailing
{
    public enum VerschluesselungsTyp
    {
        Keine = 0,
        StartTls = 1,
        Ssl = 2,
        FakeStartTls = 3,
        FakeSsl = 4,
    }
}
