// Stand-in for Telerik UI for WPF: the HTML format provider and its settings. It reads paragraphs
// (p, div, li, headings), bulleted lists (ul, ol), line breaks and bold, italic and underline (b, strong,
// i, em, u and span styles) from HTML, and writes a document back as HTML with those, styles inline.
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public enum StylesExportMode { Inline }

    public enum StyleRepositoryExportMode { DontExportStyles }

    public enum SpanExportMode { DefaultBehavior }

    public enum ImageExportMode { AutomaticInline }

    public enum DocumentExportLevel
    {
        /// <summary>A whole HTML page (html, head and body).</summary>
        Document,
        /// <summary>Only what the body would hold.</summary>
        Fragment
    }

    public class HtmlExportSettings
    {
        public StylesExportMode StylesExportMode { get; set; }

        public bool ExportStyleMetadata { get; set; }

        public StyleRepositoryExportMode StyleRepositoryExportMode { get; set; }

        public SpanExportMode SpanExportMode { get; set; }

        public bool ExportLocalOrStyleValueSource { get; set; }

        public DocumentExportLevel DocumentExportLevel { get; set; }

        /// <summary>Bold, italic and underline as strong, em and u tags instead of span styles.</summary>
        public bool ExportFontStylesAsTags { get; set; }

        /// <summary>
        /// Ignored here: headings are read as paragraphs and written back as p, never as h tags as
        /// Telerik writes them when this is set.
        /// </summary>
        public bool ExportHeadingsAsTags { get; set; }

        public ImageExportMode ImageExportMode { get; set; }

        /// <summary>A document without text is written as "" instead of empty paragraphs.</summary>
        public bool ExportEmptyDocumentAsEmptyString { get; set; }
    }

    public class HtmlImportSettings
    {
        public bool UseDefaultStylesheetForFontProperties { get; set; } = true;

        /// <summary>Headings (h1 to h6) are read as bold paragraphs.</summary>
        public bool UseHtmlHeadingStyles { get; set; } = true;
    }

    public class HtmlFormatProvider : ITextBasedDocumentFormatProvider
    {
        private static readonly Regex Tokens = new Regex(
            @"<!--.*?-->|<(/?)([A-Za-z][A-Za-z0-9]*)([^>]*)>|<[!?][^>]*>|([^<]+)", RegexOptions.Singleline);

        private static readonly Regex Whitespace = new Regex(@"[ \t\r\n\f]+");

        private static readonly Regex StyleDeclarations = new Regex(@"([a-zA-Z-]+)\s*:\s*([^;]+)");

        public HtmlExportSettings ExportSettings { get; set; } = new HtmlExportSettings();

        public HtmlImportSettings ImportSettings { get; } = new HtmlImportSettings();

        public RadDocument Import(string input)
        {
            var document = new RadDocument();
            var formats = new List<Format>();
            Paragraph paragraph = null;
            int listDepth = 0;
            int skipped = 0;

            foreach (Match token in Tokens.Matches(input ?? string.Empty))
            {
                if (token.Groups[4].Success)
                {
                    if (skipped > 0)
                    {
                        continue;
                    }
                    string text = WebUtility.HtmlDecode(Whitespace.Replace(token.Groups[4].Value, " "));
                    if (paragraph == null)
                    {
                        if (text.Trim().Length == 0)
                        {
                            continue;
                        }
                        paragraph = AddParagraph(document, null, listDepth);
                    }
                    if (paragraph.Text.Length == 0 || paragraph.Text.EndsWith("\n"))
                    {
                        text = text.TrimStart(' ');
                    }
                    if (text.Length > 0)
                    {
                        paragraph.Spans.Add(CreateSpan(text, formats));
                    }
                    continue;
                }
                if (!token.Groups[2].Success)
                {
                    continue;
                }

                string name = token.Groups[2].Value.ToLowerInvariant();
                bool closing = token.Groups[1].Length > 0;
                bool selfClosing = token.Groups[3].Value.TrimEnd().EndsWith("/");
                if (name == "head" || name == "style" || name == "script" || name == "title")
                {
                    // Text inside head, style, script and title is dropped, so CSS rules from a
                    // style block never reach the spans. Telerik applies such rules.
                    skipped += selfClosing ? 0 : closing ? -1 : 1;
                    continue;
                }
                if (skipped > 0)
                {
                    continue;
                }

                switch (name)
                {
                    case "br":
                        paragraph = paragraph ?? AddParagraph(document, null, listDepth);
                        paragraph.Spans.Add(CreateSpan("\n", formats));
                        break;
                    case "ul":
                    case "ol":
                        // Ordered and unordered lists are both read as bullets, and every nesting
                        // level collapses into one. Telerik keeps numbering and list levels.
                        listDepth = closing ? System.Math.Max(0, listDepth - 1) : listDepth + 1;
                        paragraph = null;
                        break;
                    case "p":
                    case "div":
                    case "li":
                    case "blockquote":
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6":
                        bool heading = name[0] == 'h' && name.Length == 2;
                        if (heading && ImportSettings.UseHtmlHeadingStyles)
                        {
                            UpdateFormats(formats, name, closing, selfClosing, new Format(name) { Bold = true });
                        }
                        paragraph = closing || selfClosing ? null : AddParagraph(document, paragraph, listDepth);
                        break;
                    default:
                        // Only bold, italic and underline are read from other tags. Font family,
                        // size and colour are lost, images are dropped, and table cells run on in
                        // the current paragraph, where Telerik imports all of these.
                        UpdateFormats(formats, name, closing, selfClosing, ReadFormat(name, token.Groups[3].Value));
                        break;
                }
            }
            return document;
        }

        /// <summary>
        /// Of the export settings, only DocumentExportLevel, ExportFontStylesAsTags and
        /// ExportEmptyDocumentAsEmptyString change the output here. The rest are stored and not
        /// read.
        /// </summary>
        public string Export(RadDocument document)
        {
            if (ExportSettings.ExportEmptyDocumentAsEmptyString && document.IsEmpty)
            {
                return string.Empty;
            }

            var html = new StringBuilder();
            bool inList = false;
            foreach (Paragraph paragraph in document.Paragraphs)
            {
                if (paragraph.IsBulleted != inList)
                {
                    // All bulleted paragraphs go into one flat ul, so a numbered or nested list
                    // exports as a single bulleted level.
                    html.Append(paragraph.IsBulleted ? "<ul>" : "</ul>");
                    inList = paragraph.IsBulleted;
                }
                string tag = paragraph.IsBulleted ? "li" : "p";
                html.Append('<').Append(tag).Append('>');
                foreach (Span span in paragraph.Spans)
                {
                    AppendSpan(html, span);
                }
                html.Append("</").Append(tag).Append('>');
            }
            if (inList)
            {
                html.Append("</ul>");
            }

            if (ExportSettings.DocumentExportLevel == DocumentExportLevel.Fragment)
            {
                return html.ToString();
            }
            return "<!DOCTYPE html><html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body>"
                + html + "</body></html>";
        }

        private void AppendSpan(StringBuilder html, Span span)
        {
            string text = WebUtility.HtmlEncode(span.Text).Replace("\n", "<br />");
            if (!span.IsBold && !span.IsItalic && !span.IsUnderlined)
            {
                html.Append(text);
            }
            else if (ExportSettings.ExportFontStylesAsTags)
            {
                html.Append(span.IsBold ? "<strong>" : string.Empty).Append(span.IsItalic ? "<em>" : string.Empty)
                    .Append(span.IsUnderlined ? "<u>" : string.Empty).Append(text)
                    .Append(span.IsUnderlined ? "</u>" : string.Empty).Append(span.IsItalic ? "</em>" : string.Empty)
                    .Append(span.IsBold ? "</strong>" : string.Empty);
            }
            else
            {
                html.Append("<span style=\"")
                    .Append(span.IsBold ? "font-weight: bold;" : string.Empty)
                    .Append(span.IsItalic ? "font-style: italic;" : string.Empty)
                    .Append(span.IsUnderlined ? "text-decoration: underline;" : string.Empty)
                    .Append("\">").Append(text).Append("</span>");
            }
        }

        /// <summary>
        /// A block tag starts a paragraph (bulleted inside a list); an empty paragraph that a block tag
        /// opened (li holding p) is used instead of adding another.
        /// </summary>
        private static Paragraph AddParagraph(RadDocument document, Paragraph current, int listDepth)
        {
            if (current != null && current.Spans.Count == 0)
            {
                current.IsBulleted |= listDepth > 0;
                return current;
            }
            var paragraph = new Paragraph { IsBulleted = listDepth > 0 };
            document.Paragraphs.Add(paragraph);
            return paragraph;
        }

        private static void UpdateFormats(List<Format> formats, string name, bool closing, bool selfClosing, Format format)
        {
            if (closing)
            {
                int index = formats.FindLastIndex(open => open.Tag == name);
                if (index >= 0)
                {
                    formats.RemoveAt(index);
                }
            }
            else if (!selfClosing)
            {
                formats.Add(format);
            }
        }

        private static Format ReadFormat(string name, string attributes)
        {
            var format = new Format(name);
            if (name == "b" || name == "strong")
            {
                format.Bold = true;
            }
            else if (name == "i" || name == "em")
            {
                format.Italic = true;
            }
            else if (name == "u")
            {
                format.Underline = true;
            }

            Match style = Regex.Match(attributes, "style\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            if (style.Success)
            {
                string declarations = style.Groups[2].Success ? style.Groups[2].Value : style.Groups[3].Value;
                foreach (Match declaration in StyleDeclarations.Matches(declarations))
                {
                    string value = declaration.Groups[2].Value.Trim().ToLowerInvariant();
                    switch (declaration.Groups[1].Value.ToLowerInvariant())
                    {
                        case "font-weight":
                            format.Bold = value == "bold" || value == "bolder"
                                || (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int weight) && weight >= 600);
                            break;
                        case "font-style":
                            format.Italic = value == "italic" || value == "oblique";
                            break;
                        case "text-decoration":
                        case "text-decoration-line":
                            format.Underline = value.Contains("underline");
                            break;
                    }
                }
            }
            return format;
        }

        /// <summary>The formatting of the innermost open tag that sets it wins.</summary>
        private static Span CreateSpan(string text, List<Format> formats)
        {
            var span = new Span(text);
            foreach (Format format in formats)
            {
                span.IsBold = format.Bold ?? span.IsBold;
                span.IsItalic = format.Italic ?? span.IsItalic;
                span.IsUnderlined = format.Underline ?? span.IsUnderlined;
            }
            return span;
        }

        private class Format
        {
            public Format(string tag)
            {
                Tag = tag;
            }

            public string Tag { get; }

            public bool? Bold { get; set; }

            public bool? Italic { get; set; }

            public bool? Underline { get; set; }
        }
    }
}
