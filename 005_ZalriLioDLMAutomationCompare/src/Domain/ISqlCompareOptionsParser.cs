/*
 * Contract that parses an options string on top of given base options.
 */
namespace ZalriLio.DLMAutomation.Compare.Domain
{
    public interface ISqlCompareOptionsParser
    {
        Options ParseSqlCompareOptionsParameter (string optionsString, Options baseOptions);
    }
}
