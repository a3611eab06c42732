/*
 * Turns a fragment of span-based HTML paragraphs and bulleted lists into Markdown text. Convert
 * wraps the fragment in an html root and has GetXmlDocument hide escaped less-than signs behind a
 * placeholder and decode entities so the fragment parses as XML. It then walks the top-level p
 * elements, or the top-level ul elements when no p exists. Each span child becomes text, with its
 * inline style turned into bold, italic or strikethrough markers, and a ul next to a paragraph
 * becomes "- " item lines placed before or after that paragraph. A flag passed by reference from
 * one paragraph to the next keeps a list that sits between two paragraphs from being written
 * twice, and a failure is logged and leaves the text built up to that point, or an empty string.
 */
using DorriVo.Common;
using DorriVo.Constant;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace DorriVo.Converters.HtmlConverter
{
    public static class HtmlToMarkdownConverter
    {
        /// <summary>
        /// Convert from Html To Markdown
        /// </summary>
        public static string Convert(string html)
        {
            string result = string.Empty;
            try
            {
                // Null or whitespace-only input returns an empty string without parsing or
                // logging.
                if (string.IsNullOrWhiteSpace(html))
                {
                    return result;
                }

                XmlDocument document = GetXmlDocument(html);

                // Null means the wrapped markup did not parse as XML; GetXmlDocument has already
                // logged the error.
                if (document == null)
                {
                    return result;
                }

                // Process all p nodes when first node available
                if (CheckNodesExists(document, "/html/p"))
                {
                    ProcessParagraphs(document, ref result);
                }

                // Process all ul siblings available when first node ul not available
                if (CheckNodesExists(document, "/html/ul") && CheckNodesExists(document, "/html/p") == false)
                {
                    // Lists that touch a paragraph are written by ProcessParagraphs, so this
                    // branch only runs for fragments with top-level ul elements and no top-level
                    // p.
                    ProcessSiblings(document, ref result);
                }

                result = result.Replace("symblt", "<");

            }
            catch (Exception ex)
            {
                // Because ProcessXmlNode writes result back after each paragraph, an exception
                // leaves the output of the paragraphs finished before the throw.
                Common.Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "Send Message", ex);
            }
            finally
            {
                if (!string.IsNullOrWhiteSpace(result))
                {
                    // Removes the trailing CR/LF separators left by the last paragraph or list
                    // item, for example "text\n\r" becomes "text"; this also runs after an
                    // exception.
                    result = result.TrimEnd('\n', '\r');
                }
            }

            return result;
        }

        private static XmlDocument GetXmlDocument(string html)
        {
            try
            {
                // The root element gives LoadXml the single document element it requires and is
                // the node that every "/html/..." query starts from.
                html = "<html>" + html + "</html>";

                if (html.Contains("&lt;"))
                {
                    // The escaped sign is hidden before any decoding so that it does not become a
                    // bare "<" that the parser would read as markup.
                    html = html.Replace("&lt;", "symblt");
                }

                if (html.Contains("&nbsp;"))
                {
                    // Decode to get space for all non-breaking space and unescape xml.
                    html = HttpUtility.HtmlDecode(html);
                }

                // The last test, any "&", covers the others, so every fragment containing an
                // ampersand goes through CommonUtility.UnescapeXMLValue.
                if (html.Contains("&quot;") ||
                    html.Contains("&apos;") ||
                    html.Contains("&gt;") ||
                    html.Contains("&amp;") ||
                    html.Contains("&"))
                {
                    html = CommonUtility.UnescapeXMLValue(html);
                }

                // Every entity is decoded by now, so each ampersand left is text; it is escaped again
                // so LoadXml accepts it.
                html = html.Replace("&", "&amp;");

                // Create virtual html document to find nodes
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                // Malformed markup, such as an unclosed tag, makes LoadXml throw; the catch logs
                // it and the method returns null.
                doc.LoadXml(html);

                return doc;
            }
            catch (Exception ex)
            {
                Common.Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "GetXmlDocument", ex);
            }
            return null;
        }

        private static void ProcessParagraphs(XmlDocument document, ref string result)
        {
            // Get all p nodes
            XmlNodeList nodeList = document.SelectNodes("/html/p");

            if (nodeList != null && nodeList.Count > 0)
            {
                // Set when a paragraph has just written the ul that follows it, so the next
                // paragraph does not write the same ul again as its preceding sibling.
                var imProcessed = false;
                /*
                 * Iterate all to get p node 
                 * 1. to find ul sibling exist between two p exists
                 * 2. to find ul sibling available after p tag
                 */
                foreach (XmlNode xmlNode in nodeList)
                {
                    ProcessXmlNode(xmlNode, nodeList, ref result, ref imProcessed);
                }
            }
        }

        private static void ProcessSiblings(XmlDocument document, ref string result)
        {
            XmlNodeList ulNodeList = document.SelectNodes("/html/ul");

            if (ulNodeList != null)
            {
                StringBuilder sbresult = new StringBuilder(result);
                foreach (XmlNode ul in ulNodeList)
                {
                    // Only a ul that is the last child of html produces output; every other ul is
                    // skipped.
                    var sibling = ul.NextSibling;
                    if (sibling != null)
                    {
                        continue;
                    }
                    // ProcessUlList gathers the li items of all top-level ul elements, so the
                    // combined list is written at most once, because only one node can be the last
                    // child.
                    sbresult.Append(ProcessUlList(document));
                }
                result = sbresult.ToString();
            }
        }

        private static void ProcessXmlNode(XmlNode xmlNode, XmlNodeList paragraphs, ref string result, ref bool imProcessed)
        {
            // A text node here has the name "#text" and fails the ul test below.
            var previousSibling = xmlNode.PreviousSibling;
            StringBuilder sbresult = new StringBuilder(result);

            // For <ul/><p/> the list is written before the paragraph. For <p/><ul/><p/> the first
            // paragraph has already written the list and set the flag, and the ul is preceded by a
            // p, so the second paragraph skips it.
            if (previousSibling != null &&
               previousSibling.Name.Equals("ul", StringComparison.InvariantCultureIgnoreCase) &&
               (!imProcessed || previousSibling.PreviousSibling == null ||
                !previousSibling.PreviousSibling.Name.Equals("p", StringComparison.InvariantCultureIgnoreCase)))
            {
                sbresult = GetProcessSibling(xmlNode, sbresult);
                AppendNextLine(sbresult);
                imProcessed = false;
            }

            if (xmlNode != null)
            {
                // Only direct span children are read; text placed directly in the p is not output.
                XmlNodeList spans = xmlNode.SelectNodes("span");

                sbresult = new StringBuilder(ProcessSpans(spans, sbresult));
                // Restores the less-than signs hidden in GetXmlDocument; Convert restores any
                // left in list output.
                sbresult = sbresult.Replace("symblt", "<");

                var nextSibling = xmlNode.NextSibling;
                if (nextSibling != null && nextSibling.Name.Equals("ul", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A blank line separates the paragraph text from the list that follows it.
                    AppendNextLine(sbresult, true);
                    sbresult = GetProcessSibling(xmlNode, sbresult, true);
                    imProcessed = true;
                }
                // A single paragraph with no list after it gets no separator; in every other case
                // the separator is added, and Convert trims the trailing one.
                if (paragraphs.Count > 1 || (nextSibling != null && nextSibling.Name.Equals("ul", StringComparison.InvariantCultureIgnoreCase)))
                {
                    sbresult.Append("\n\r");
                }
            }

            result = sbresult.ToString();
        }

        private static string ProcessUlList(XmlDocument document)
        {
            StringBuilder sbResult = new StringBuilder();

            // With no li under a top-level ul there is nothing to write, and no blank line is
            // added.
            if (!CheckNodesExists(document, "/html/ul/li"))
            {
                return sbResult.ToString();
            }

            if (CheckNodesExists(document, "/html/ul/li"))
            {
                // Puts a blank line in front of the combined list.
                AppendNextLine(sbResult, true);
            }

            XmlNodeList spanNodes = document.SelectNodes("/html/ul/li");

            if (spanNodes == null || spanNodes.Count <= 0)
            {
                return sbResult.ToString();
            }

            foreach (XmlNode node in spanNodes)
            {
                // The bullet is written before the spans are read, so an item whose spans add
                // nothing leaves "- " followed by a line break.
                sbResult.Append("- ");

                XmlNodeList spans = node.SelectNodes("span");

                sbResult = new StringBuilder(ProcessSpans(spans, sbResult, true));

                AppendNextLine(sbResult);

                sbResult = AppendEmpty(sbResult);
            }

            return sbResult.ToString();
        }

        private static string ProcessSibling(XmlNode sibling, StringBuilder result)
        {
            if (sibling == null)
            {
                return result.ToString();
            }

            // Only direct li children of the sibling are listed; nested lists are not descended
            // into.
            XmlNodeList liNodes = sibling.SelectNodes("li");

            if (liNodes == null || liNodes.Count <= 0)
            {
                return result.ToString();
            }

            foreach (XmlNode node in liNodes)
            {
                result.Append("- ");

                XmlNodeList spans = node.SelectNodes("span");

                result = new StringBuilder(ProcessSpans(spans, result, true));

                AppendNextLine(result);

                result = AppendEmpty(result);

            }
            return result.ToString();
        }

        private static bool CheckNodesExists(XmlDocument doc, string xpath)
        {
            XmlNodeList nodeList = doc.SelectNodes(xpath);
            return nodeList != null && nodeList.Count > 0;
        }

        /// <summary>
        /// Appends each span to result in place and returns the whole buffer as a string. Text
        /// spans are formatted, a span holding only a line break becomes a CRLF, and any other
        /// empty or whitespace span becomes a space.
        /// </summary>
        private static string ProcessSpans(XmlNodeList spans, StringBuilder result, bool isList = false)
        {
            if (spans == null || spans.Count <= 0)
            {
                return result.ToString();
            }

            foreach (XmlNode span in spans)
            {
                // Process text when text available
                if (!string.IsNullOrWhiteSpace(span.InnerText))
                {
                    FormatText(span, result);
                    continue;
                }
                else if (!string.IsNullOrEmpty(span.InnerXml) && span.InnerXml == "<br />")
                {
                    AppendNextLine(result);
                    continue;
                }

                // avoid doubled whitespace at end when whitespace is already available
                if (isList)
                {
                    // In list mode a space is added only after a non-whitespace character, so "-
                    // a" gains " " but "- " stays as it is.
                    if (result.Length > 0 && !char.IsWhiteSpace(result[result.Length - 1]))
                    {
                        result.Append(" ");
                    }
                }
                else
                {
                    // Outside lists, every empty span adds a space, even when one is already
                    // there.
                    result.Append(" ");
                }
            }

            return result.ToString();
        }

        private static void FormatText(XmlNode span, StringBuilder result)
        {
            // Process style to format text when style available
            XmlAttribute style = span.Attributes["style"];

            string formattedText = string.Empty;

            // Without a non-blank style, the span's text is copied unchanged, including its
            // leading and trailing whitespace.
            if (style != null && !string.IsNullOrWhiteSpace(style.Value))
            {

                string spanInnerText = span.InnerText.Trim();

                // Get last whitespace count 
                int whietSpace = CommonUtility.WhiteSpaceAtEnd(span.InnerText);

                formattedText = FormatStyleText(style, spanInnerText);

                // Append the same last whitespace count which are trimed escaping from visible characters
                if (whietSpace > 0)
                {
                    formattedText = formattedText.PadRight(formattedText.Length + whietSpace);
                }
            }

            if (!string.IsNullOrWhiteSpace(formattedText))
            {
                result.Append(formattedText);
                return;
            }

            // Also reached when the style matches none of the recognised properties, because
            // FormatStyleText then returns an empty string.
            result.Append(span.InnerText);
        }

        /// <summary>
        /// Checks are case-sensitive substring tests and run from the most combined case to the
        /// simplest. For example, "font-weight: bold; font-style: Italic" gives "***x***", and a
        /// style with none of the three properties gives an empty string.
        /// </summary>
        private static string FormatStyleText(XmlAttribute style, string value)
        {
            string formattedText = string.Empty;

            if (style.Value.Contains("font-weight: bold") &&
                                                style.Value.Contains("font-style: Italic") &&
                                                style.Value.Contains("line-through"))
            {
                formattedText = formattedText + "***~~" + value + "~~***";
            }
            else if (style.Value.Contains("font-weight: bold") &&
                                                style.Value.Contains("font-style: Italic"))
            {
                formattedText = formattedText + "***" + value + "***";
            }
            else if (style.Value.Contains("font-weight: bold") &&
                                                style.Value.Contains("line-through"))
            {
                formattedText = formattedText + "**~~" + value + "~~**";
            }
            else if (style.Value.Contains("font-style: Italic") &&
                                                style.Value.Contains("line-through"))
            {
                formattedText = formattedText + "*~~" + value + "~~*";
            }
            else if (style.Value.Contains("font-weight: bold"))
            {
                formattedText = formattedText + "**" + value + "**";
            }
            else if (style.Value.Contains("font-style: Italic"))
            {
                formattedText = formattedText + "*" + value + "*";
            }
            else if (style.Value.Contains("line-through"))
            {
                formattedText = formattedText + "~~" + value + "~~";
            }

            return formattedText;
        }

        /// <summary>
        /// newSB selects the list after the node (true) or before it (false); the returned builder
        /// holds the previous text followed by that list's items.
        /// </summary>
        private static StringBuilder GetProcessSibling(XmlNode xmlNode, StringBuilder sbresult, bool newSB = false)
        {
            if (newSB == true)
            {
                sbresult = new StringBuilder(ProcessSibling(xmlNode.NextSibling, sbresult));
            }
            else
            {
                sbresult = new StringBuilder(ProcessSibling(xmlNode.PreviousSibling, sbresult));
            }
            return sbresult;
        }

        /// <summary>
        /// morenext writes a blank line (two CRLFs); otherwise a single CRLF ends the line.
        /// </summary>
        private static void AppendNextLine(StringBuilder sbresult, bool morenext = false)
        {
            if (morenext == true)
            {
                sbresult.Append("\r\n\r\n");
            }
            else
            {
                sbresult.Append("\r\n");
            }
        }

        /// <summary>
        /// Clears the buffer only when its entire content is one empty bullet line; a buffer with
        /// any other text is returned unchanged.
        /// </summary>
        private static StringBuilder AppendEmpty(StringBuilder result)
        {
            if (result.ToString().Equals("- \r\n"))
            {
                result = result.Replace("- \r\n", string.Empty);
            }
            return result;
        }

        /// <summary>
        /// Passed to every logger call so that errors from this class carry its name as the entity.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(HtmlToMarkdownConverter)
        };
    }
}
