/*
 * Contract to update HTML in a docs folder with server and database names.
 */
namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    public interface ISqlDocHtmlRewriter
    {
        void UpdateHtml (string docsFolderPath, string documentedServerName, string documentedDatabaseName);
    }
}
