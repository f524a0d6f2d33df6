/*
 * Names the kinds of text a colour coder tells apart, such as strings, comments, keywords,
 * functions, operators and plain whitespace.
 */
namespace ZalriLio.SQLDoc.Engine.ContentRender.ColourCoder
{
    public enum FormattingType
    {
        Normal,
        WhiteSpace,
        String,
        Comment,
        Keyword,
        Function,
        SystemView,
        Operator,
        StoredProcedure
    }
}
