/*
 * Token kinds for HTML markup: tag starts and ends, equal signs, names, atoms, text, comments, end
 * of input.
 */
namespace DorriVo.Entities.Enums
{
    public enum HtmlTokenType
    {
        OpeningTagStart,
        ClosingTagStart,
        TagEnd,
        EmptyTagEnd,
        EqualSign,
        Name,
        Atom,
        Text,
        Comment,
        EOF
    }
}
