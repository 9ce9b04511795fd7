/*
 * Declares a disposable attachment whose file name is annotated as never null.
 */
using System;
using JetBrains.Annotations;

namespace CYLATRO.Mailing
{
    public interface IAttachment : IDisposable
    {
        [NotNull]
        string FileName { get; }
    }
}
