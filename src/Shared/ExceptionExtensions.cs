using System;

namespace CYLATRO.Shared.Extensions
{
    public static class ExceptionExtensions
    {
        public static void AddDebugInformation(this Exception exception, string key, string value)
        {
            exception.Data[key] = value;
        }
    }
}
