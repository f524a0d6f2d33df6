/*
 * Collects parsed test suites and works out run-wide totals once, in the constructor, by summing
 * each suite's counts. It also keeps the raw XML for internal use.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    public class TestResults
    {
        public TestResults(IReadOnlyList<TestSuite> testSuites, string originalXml)
        {
            Guard.ArgumentNotNull(testSuites, nameof(testSuites));

            TestSuites = testSuites;
            // For example, suites with 2 and 3 tests, one of which failed, give TotalTestsRun 5,
            // TotalFailures 1 and TotalErrors 0.
            TotalTestsRun = TestSuites.Sum(ts => ts.Tests);
            TotalErrors = TestSuites.Sum(ts => ts.Errors);
            TotalFailures = TestSuites.Sum(ts => ts.Failures);
            SourceXml = originalXml;
        }

        public int TotalTestsRun { get; }
        public int TotalErrors { get; }
        public int TotalFailures { get; }
        public IReadOnlyList<TestSuite> TestSuites { get; }
        internal string SourceXml { get; }
    }
}
