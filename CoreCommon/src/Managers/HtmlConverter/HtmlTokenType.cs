/*
 * Lists the kinds of token an HTML reader can produce, ending with EOF.
 */
namespace Core.Common.Managers.HtmlConverter
{
    internal enum HtmlTokenType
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
