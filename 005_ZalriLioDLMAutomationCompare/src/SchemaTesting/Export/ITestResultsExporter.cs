/*
 * Contract to write test results to a path in a chosen format, optionally overwriting.
 */
namespace ZalriLio.DLMAutomation.Compare.SchemaTesting.Export
{
    public interface ITestResultsExporter
    {
        void Export (
            TestResults testResults,
            string exportPath,
            TestResultsFormat format,
            bool overwrite);
    }
}
