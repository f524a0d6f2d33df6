/*
 * Formats for exported test results: default, JUnit or MsTest.
 */
namespace ZalriLio.DLMAutomation.Compare.SchemaTesting.Export
{
    public enum TestResultsFormat
    {
        Default,
        JUnit,
        MsTest
    }
}
