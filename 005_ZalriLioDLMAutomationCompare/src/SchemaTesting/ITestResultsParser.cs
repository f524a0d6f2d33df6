namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    public interface ITestResultsParser
    {
        /// <summary>
        /// Parses the given SQL test results file and returns a TestResults object
        /// </summary>
        /// <param name="sqlTestResults">The raw SQL XML test results file</param>
        TestResults Parse (string sqlTestResults);
    }
}
