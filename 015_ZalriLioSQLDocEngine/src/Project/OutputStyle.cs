/*
 * The output formats a project can produce: standard or framed HTML, compiled help, two Word
 * formats, PDF and Markdown.
 */
namespace ZalriLio.SQLDoc.Engine.Project
{
    public enum OutputStyle
    {
        StandardHTML,
        FramedHTML,
        CompiledHelp,
        WordDoc,
        WordDocx,
        Pdf,
        Markdown
    }
}
