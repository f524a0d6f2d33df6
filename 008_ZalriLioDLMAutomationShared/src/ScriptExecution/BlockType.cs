/*
 * Lists six kinds of script text block, such as comments, string literals and batch delimiters.
 */
namespace ZalriLio.DLMAutomation.Shared.ScriptExecution
{
    public enum BlockType
    {
        FreeText,
        BlockComment,
        StringLiteral,
        LineComment,
        QuotedIdentifier,
        BatchDelimiter
    }
}
