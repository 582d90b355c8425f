/*
 * Holds one file extension paired with its MIME type; both values come from the constructor and
 * stay writable.
 */
namespace VelvoMex.Windows
{
    public class MimeEntry
    {
        public MimeEntry(string aExtension, string aMIMEType)
        {
            this.Extension = aExtension;
            this.MimeType = aMIMEType;
        }

        public string Extension { get; set; }
        public string MimeType { get; set; }
    }
}
