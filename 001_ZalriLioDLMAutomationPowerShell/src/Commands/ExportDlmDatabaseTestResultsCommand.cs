/*
 * Implements the Export-DlmDatabaseTestResults cmdlet, which writes one TestResults object to an
 * output file. Process turns OutputFile into a provider path through the session state and passes
 * it to the exporter with Format and Force. A flag then rejects any later pipeline record with a
 * terminating error. For usage reporting, test suites named "SQLCop" are counted apart from all
 * other suites, and failures plus errors and test counts are summed per group.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaTesting;
using ZalriLio.DLMAutomation.Compare.SchemaTesting.Export;
using ZalriLio.DLMAutomation.PowerShell.Errors;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;
using ZalriLio.DLMAutomation.PowerShell.Validation;
using ZalriLio.DLMAutomation.Shared.Errors;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsData.Export, "DlmDatabaseTestResults")]
    [OutputType(typeof(void))]
    public class ExportDlmDatabaseTestResultsCommand : DlmAutomationCommandBase<ExportDlmDatabaseTestResultsCommand, ExportDlmDatabaseTestResultsCommandImpl>
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true)]
        public TestResults InputObject { get; set; }

        [Parameter(Mandatory = true)]
        public string OutputFile { get; set; }

        [Parameter]
        public TestResultsFormat Format { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }
    }

    public class ExportDlmDatabaseTestResultsCommandImpl : DlmAutomationCommandImpl<ExportDlmDatabaseTestResultsCommand>
    {
        private readonly ITestResultsExporter _testResultsExporter;
        private readonly ISessionState _sessionState;
        /// <summary>
        /// Stays false until an export has completed; a second record arriving after that is
        /// rejected.
        /// </summary>
        private bool _alreadyProcessed;

        public ExportDlmDatabaseTestResultsCommandImpl(ITestResultsExporter testResultsExporter, ISessionState sessionState,
            ExportDlmDatabaseTestResultsCommand cmdlet, CmdletServices services) : base(cmdlet, services)
        {
            Shared.Guard.ArgumentNotNull(testResultsExporter, "testResultsExporter");
            Shared.Guard.ArgumentNotNull(sessionState, "sessionState");
            _testResultsExporter = testResultsExporter;
            _sessionState = sessionState;
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
            {
                {"InputObject", Cmdlet.InputObject},
                {"OutputFile", Cmdlet.OutputFile},
                {"Format", Cmdlet.Format},
                {"Force", Cmdlet.Force},
            };
        }

        protected override void Process()
        {
            if (_alreadyProcessed)
            {
                // Terminates the pipeline, so only the first piped TestResults object is ever
                // written.
                throw TerminatingException.New(PowershellErrors.ExportOfMultipleTestResultsNotSupported, null, Cmdlet.InputObject);
            }

            // Unlike the path parameters of the sibling cmdlets, OutputFile is not run through
            // PSPath. It is mapped to an unresolved provider path, so a file that does not exist
            // yet can be named.
            var unresolvedOutputFilePath = _sessionState.GetUnresolvedProviderPathFromPSPath(Cmdlet.OutputFile);

            _testResultsExporter.Export(Cmdlet.InputObject, unresolvedOutputFilePath, Cmdlet.Format, Cmdlet.Force);
            // Set only after Export returns, so an export that throws leaves the flag false.
            _alreadyProcessed = true;
        }

        protected override IDictionary<string, object> GetFURProperties()
        {
            // A null InputObject falls back to an empty list, so every sum below becomes 0. For
            // example, a "SQLCop" suite with Tests 10, Failures 1 and Errors 2 gives "SQL Cop
            // Tests Failed" 3 and "SQL Cop Tests Ran" 10.
            var sqlCopSuites = (Cmdlet.InputObject != null ? Cmdlet.InputObject.TestSuites : new List<TestSuite>())
                .Where(ts => ts.Name == "SQLCop")
                .ToList();
            // The name test is an exact, case-sensitive match, so a suite named "sqlcop" is
            // counted as a customer suite. A suite with Tests 5, Failures 0 and Errors 1 adds 1
            // failed and 5 ran here.
            var customerSuites = (Cmdlet.InputObject != null ? Cmdlet.InputObject.TestSuites : new List<TestSuite>())
                .Where(ts => ts.Name != "SQLCop").ToList();
            return new Dictionary<string, object>
            {
                {"Format", Cmdlet.Format.ToString()},
                {"Extension", Path.GetExtension(Cmdlet.OutputFile)},
                {"Force", Cmdlet.Force.IsPresent},
                {"SQL Cop Tests Failed", sqlCopSuites.Sum(ts => ts.Failures + ts.Errors)},
                {"SQL Cop Tests Ran", sqlCopSuites.Sum(ts => ts.Tests)},
                {"Customer Tests Failed", customerSuites.Sum(ts => ts.Failures + ts.Errors)},
                {"Customer Tests Ran", customerSuites.Sum(ts => ts.Tests)}
            };
        }
    }
}
