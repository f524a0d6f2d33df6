/*
 * Runs database tests against whatever InputObject holds and writes the test results to the
 * pipeline. Process turns the data generator project into a provider path and packs the
 * temporary-database settings into CreateDatabaseParameters. RunTests then parses InputObject with
 * the object parser: a project path goes straight to the tester, and any other value is parsed
 * again as a schema source first. The logging and FUR dictionaries each parse InputObject on their
 * own through the same object parser.
 */
using System;
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SchemaTesting;
using ZalriLio.DLMAutomation.PowerShell.ParameterParsing;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;
using ISessionState = ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions.ISessionState;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class InvokeDlmDatabaseTestsCommandImpl : DlmAutomationCommandImpl<InvokeDlmDatabaseTestsCommand>
    {
        /// <summary>
        /// _objectParser is used for branching, logging and FUR; _schemaSourceParser is used only
        /// on the branch where InputObject is not a project path.
        /// </summary>
        readonly IObjectParser _objectParser;
        readonly ISchemaSourceParser _schemaSourceParser;
        readonly ISchemaSourceTester _schemaSourceTester;
        readonly ISessionState _sessionState;

        public InvokeDlmDatabaseTestsCommandImpl(InvokeDlmDatabaseTestsCommand cmdlet,
                                                 CmdletServices services,
                                                 ISessionState sessionState,
                                                 ISchemaSourceTester schemaSourceTester,
                                                 ISchemaSourceParser schemaSourceParser,
                                                 IObjectParser objectParser) : base(cmdlet, services)
        {
            _sessionState = sessionState;
            _schemaSourceTester = schemaSourceTester;
            _schemaSourceParser = schemaSourceParser;
            _objectParser = objectParser;
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            // InputObject is parsed only when it is set, so logging a call with no input records
            // null instead of handing null to the parser.
            var inputObject = Cmdlet.InputObject == null ? null : _objectParser.CreateFromParameterValue(Cmdlet.InputObject, "InputObject");
            return new Dictionary<string, object>
            {{"InputObject", inputObject},
                    {"IncludeTestData", Cmdlet.IncludeTestData},
                    {"SQLCompareOptions", Cmdlet.SQLCompareOptions},
                    {"SQLDataGeneratorProject", Cmdlet.SQLDataGeneratorProject},
                    {"TemporaryDatabaseServer", Cmdlet.TemporaryDatabaseServer},                                                                  
                    {"TemporaryDatabase", Cmdlet.TemporaryDatabase},
                    {"RunOnly", Cmdlet.RunOnly},
                    {"FilterPath", Cmdlet.FilterPath},
                    {"QueryBatchTimeout", Cmdlet.QueryBatchTimeout},
                    {"IgnoreParserErrors", Cmdlet.IgnoreParserErrors}
            };
        }

        protected override void Process()
        {
            // Stays null when no data generator project is given; otherwise the PowerShell path is
            // converted to a provider path through the session state abstraction.
            var sdgProjectPath = Cmdlet.SQLDataGeneratorProject == null
                                     ? null
                                     : _sessionState.GetUnresolvedProviderPathFromPSPath(Cmdlet.SQLDataGeneratorProject);
            // Naming a data generator project turns on test data even without the switch:
            // IncludeTestData off plus a project path gives true.
            var includeTestData = Cmdlet.IncludeTestData || Cmdlet.SQLDataGeneratorProject != null;

            // The fourth argument is `default` of its parameter type. The timeout value is passed
            // here, while IsQueryBatchTimeoutSet goes to the tester separately so it can tell an
            // explicit timeout from the default.
            var createDatabaseParameters = new CreateDatabaseParameters(Cmdlet.TemporaryDatabaseServer,
                                                                        Cmdlet.TemporaryDatabase,
                                                                        Cmdlet.SQLCompareOptions,
                                                                        default,
                                                                        Cmdlet.FilterPath,
                                                                        Cmdlet.QueryBatchTimeout,
                                                                        Cmdlet.IgnoreParserErrors);
            var result = RunTests(includeTestData, sdgProjectPath, createDatabaseParameters);

            Cmdlet.WriteObject(result);
        }

        /// <summary>
        /// Both local functions capture includeTestData, sdgProjectPath and
        /// createDatabaseParameters and pass the same options to the tester; they differ only in
        /// what they pass as the first argument.
        /// </summary>
        TestResults RunTests(bool includeTestData, string sdgProjectPath, CreateDatabaseParameters createDatabaseParameters)
        {
            TestResults RunTestsInSchemaSource()
            {
                // This branch ignores the object parser's result and parses the raw InputObject
                // again with the schema source parser.
                return _schemaSourceTester.RunTests(_schemaSourceParser.CreateSourceFromParameterValue(Cmdlet.InputObject, "InputObject"),
                                                    Cmdlet.RunOnly,
                                                    includeTestData,
                                                    sdgProjectPath,
                                                    Cmdlet.IsQueryBatchTimeoutSet,
                                                    createDatabaseParameters);
            }

            TestResults RunTestsInDiskBackedProject(IProjectPath projectPath)
            {
                return _schemaSourceTester.RunTests(projectPath,
                                                    Cmdlet.RunOnly,
                                                    includeTestData,
                                                    sdgProjectPath,
                                                    Cmdlet.IsQueryBatchTimeoutSet,
                                                    createDatabaseParameters);
            }

            // This parsed value is used only to pick a branch; it is passed on only when it is an
            // IProjectPath.
            var parameterValue = _objectParser.CreateFromParameterValue(Cmdlet.InputObject, "InputObject");

            if (parameterValue is IProjectPath projectPath)
            {
                return RunTestsInDiskBackedProject(projectPath);
            }

            return RunTestsInSchemaSource();
        }

        /// <summary>
        /// The FUR dictionary records option presence and kinds rather than values, apart from the
        /// compare options. Unlike the logging method, this one parses InputObject without a null
        /// check.
        /// </summary>
        protected override IDictionary<string, object> GetFURProperties()
        {
            var inputObject = _objectParser.CreateFromParameterValue(Cmdlet.InputObject, "InputObject");
            var inputObjectType = _objectParser.GetDescription(inputObject);
            var serverType = ServerTypeIdentifier.GetServerType(Cmdlet.TemporaryDatabaseServer, Cmdlet.TemporaryDatabase);
            // Gives "project" whenever a generator project is given, whatever the switch says;
            // otherwise the switch's bool.ToString(), e.g. "True" or "False".
            var includeTestData = Cmdlet.SQLDataGeneratorProject != null ? "project" : Cmdlet.IncludeTestData.ToString();
            return new Dictionary<string, object>
                {{"Input Type", inputObjectType},
                    {"Server Type", serverType},
                    {"Explicit Database", Cmdlet.TemporaryDatabase != null},
                    {"sql_compare_options", Cmdlet.SQLCompareOptions},
                    {"Filter Path", Cmdlet.FilterPath != null},
                    {"Test Data Included", includeTestData},
                };
        }
    }
}
