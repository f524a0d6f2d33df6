/*
 * Contract to update a file's tree view with documented server and database names.
 */
namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    internal interface ITreePageUpdater
    {
        void UpdateTreeView (string fileName, string documentedServerName, string documentedDatabaseName);
    }
}
