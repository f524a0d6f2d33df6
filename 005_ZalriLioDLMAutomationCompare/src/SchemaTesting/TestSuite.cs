/*
 * Holds one test suite's cases together with its test, error and failure counts, which are
 * computed once in the constructor from the case outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    public class TestSuite
    {
        public TestSuite(string name, IReadOnlyList<TestCase> testCases)
        {
            Guard.ArgumentNotNull(name, nameof(name));
            Guard.ArgumentNotNull(testCases, nameof(testCases));

            Name = name;
            TestCases = testCases;

            // For example, cases with outcomes Success, Failure and Error give Tests 3, Errors 1
            // and Failures 1.
            Tests = TestCases.Count;
            Errors = TestCases.Count(tc => tc.Result == TestState.Error);
            Failures = TestCases.Count(tc => tc.Result == TestState.Failure);

        }
        public string Name { get; }
        public int Tests { get; }
        public int Errors { get; }
        public int Failures { get; }
        public IReadOnlyList<TestCase> TestCases { get; }
    }
}
