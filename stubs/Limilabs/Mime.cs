// Stand-in for Limilabs Mail.dll (Limilabs.Mail.MIME), which no registry here serves; it hands the work on to MimeKit.
using System.IO;
using ContentType = Limilabs.Mail.Headers.ContentType;
using MimeKit;
using MimeKit.Utils;

namespace Limilabs.Mail.MIME
{
    public class MimeData
    {
        internal MimeData(MimePart part)
        {
            Part = part;
            Part.ContentId = MimeUtils.GenerateMessageId();
        }

        internal MimePart Part { get; }

        public string ContentId
        {
            get { return Part.ContentId; }
            set { Part.ContentId = value; }
        }

        public ContentType ContentType
        {
            get { return ContentType.Parse(Part.ContentType.MimeType); }
            set { Part.ContentType.MediaType = value.Value.MediaType; Part.ContentType.MediaSubtype = value.Value.MediaSubtype; }
        }
    }

    public class MimeFactory
    {
        public MimeData CreateFromFile(string file)
        {
            return new MimeData(new MimePart(MimeTypes.GetMimeType(file))
            {
                Content = new MimeContent(new MemoryStream(File.ReadAllBytes(file))),
                FileName = Path.GetFileName(file)
            });
        }
    }
}
