/*
 * Turns tSQLt XML formatter output into TestResults. Every testsuite element at any depth becomes
 * a suite, and each testcase beneath it becomes a case whose state and message come from its child
 * elements. Each testsuite and testcase element must carry a name attribute.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    internal class TestResultsParser : ITestResultsParser
    {

        public TestResults Parse(string sqlTestResults)
        {
            return new TestResults(
                XDocument.Parse(sqlTestResults)
                    .Descendants("testsuite")
                    .Select(testSuite => new TestSuite(testSuite.Attribute("name").Value,
                                         testSuite.Descendants("testcase")
                                             .Select(testCase => new TestCase(testCase.Attribute("name").Value, GetResult(testCase), GetMessage(testCase)))
                                             .ToList()))
                    .ToList(),
                sqlTestResults
            );
        }

        /// <summary>
        /// An error takes precedence over a failure. A case with both error and failure children
        /// counts as Error, and a case with neither counts as Success.
        /// </summary>
        private TestState GetResult(XElement testCase)
        {
            var errors = testCase.Descendants("error").ToList();
            var failures = testCase.Descendants("failure").ToList();

            if (errors.Count > 0) return TestState.Error;
            if (failures.Count > 0) return TestState.Failure;
            return TestState.Success;
        }

        private string GetMessage(XElement testCase)
        {
            // Every descendant of the case is read, and an element without a message attribute
            // is skipped by the null check.
            var messages = from msg in testCase.Descendants()
                           let value = (string)msg.Attribute("message")
                           where value != null
                           select value;

            // Several messages are joined with newlines, and a case with no messages gets an empty
            // string.
            return String.Join(Environment.NewLine, messages);
        }
    }
}
