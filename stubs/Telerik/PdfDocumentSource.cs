// Stand-in for Telerik UI for WPF (not served by any registry): the PDF document source that the
// client hands to its PDF viewer. It keeps the document's bytes.
using System.IO;

namespace Telerik.Windows.Documents.Fixed
{
    public class PdfDocumentSource
    {
        public PdfDocumentSource(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                Data = copy.ToArray();
            }
        }

        public byte[] Data { get; }
    }
}
