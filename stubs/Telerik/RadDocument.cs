// Stand-in for Telerik UI for WPF: the document model that the rich text box edits and the format
// providers read and write. A document is a list of paragraphs (plain or bulleted) made of spans of
// text, each bold, italic and/or underlined; a "\n" inside a span's text is a line break.
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Documents.Model
{
    public class RadDocument
    {
        public IList<Paragraph> Paragraphs { get; } = new List<Paragraph>();

        /// <summary>True when no paragraph holds any text.</summary>
        public bool IsEmpty => Paragraphs.All(paragraph => paragraph.Spans.All(span => string.IsNullOrEmpty(span.Text)));
    }

    public class Paragraph
    {
        public IList<Span> Spans { get; } = new List<Span>();

        public bool IsBulleted { get; set; }

        public string Text => string.Concat(Spans.Select(span => span.Text));
    }

    public class Span
    {
        public Span(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; set; }

        public bool IsBold { get; set; }

        public bool IsItalic { get; set; }

        public bool IsUnderlined { get; set; }
    }
}
