// Stand-in for Telerik UI for WPF: the registry of document format providers, and the plain-text
// provider (one paragraph per line).
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders
{
    /// <summary>
    /// A format that a document is read from and written to as a string.
    /// </summary>
    public interface ITextBasedDocumentFormatProvider
    {
        RadDocument Import(string input);

        string Export(RadDocument document);
    }

    public static class DocumentFormatProvidersManager
    {
        private static readonly List<ITextBasedDocumentFormatProvider> Providers = new List<ITextBasedDocumentFormatProvider>();

        /// <summary>When false, only the providers registered through RegisterFormatProvider are known.</summary>
        public static bool AutomaticallyLoadFormatProviders { get; set; } = true;

        public static IEnumerable<ITextBasedDocumentFormatProvider> FormatProviders => Providers;

        public static void RegisterFormatProvider(ITextBasedDocumentFormatProvider provider)
        {
            Providers.RemoveAll(registered => registered.GetType() == provider.GetType());
            Providers.Add(provider);
        }
    }
}

namespace Telerik.Windows.Documents.FormatProviders.Txt
{
    public class TxtFormatProvider : ITextBasedDocumentFormatProvider
    {
        private static readonly string[] LineBreaks = { "\r\n", "\n", "\r" };

        /// <summary>Each line of the text becomes a paragraph holding that line as one span.</summary>
        public RadDocument Import(string input)
        {
            var document = new RadDocument();
            foreach (string line in (input ?? string.Empty).Split(LineBreaks, StringSplitOptions.None))
            {
                var paragraph = new Paragraph();
                paragraph.Spans.Add(new Span(line));
                document.Paragraphs.Add(paragraph);
            }
            return document;
        }

        /// <summary>The paragraphs' text, one per line; line breaks inside a paragraph stay line breaks.</summary>
        public string Export(RadDocument document)
        {
            return string.Join(Environment.NewLine, document.Paragraphs.Select(paragraph => paragraph.Text.Replace("\n", Environment.NewLine)));
        }
    }
}
