/*
 * Signs the attachments in a list that must not be null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace CYLATRO.Mailing.Signatur
{
	public interface IAttachmentSigner
    {
        void Sign([NotNull] IList<IAttachment> attachments);
    }
}
