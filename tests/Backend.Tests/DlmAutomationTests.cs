/*
 * Resolves services from an Autofac container built in the constructor and runs them on files
 * written to a per-test temporary folder. The tests cover cmdlet resolution, SQL batch splitting,
 * test-result export, and failures against database servers that can't be reached. xUnit creates a
 * new instance for each test, so each test gets its own container, folder and warning log, and
 * Dispose removes the container and the folder. WriteScriptsFolder lays out the project and script
 * files a test needs. WarningLog keeps only warnings, so a test can check what a failing build
 * reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autofac;
using Xunit;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Commands;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Compare.Import;
using ZalriLio.DLMAutomation.Compare.Modules;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SchemaTesting;
using ZalriLio.DLMAutomation.Compare.SchemaTesting.Export;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Compare.SqlProcessing;
using ZalriLio.DLMAutomation.Compare.Validation;
using ZalriLio.DLMAutomation.MsBuild;
using ZalriLio.DLMAutomation.ReadyRoll.Project;
using ZalriLio.DLMAutomation.Shared.Domain;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Errors.Reporting;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.ScriptExecution;
using ZalriLio.DLMAutomation.Shared.Security;
using ZalriLio.DLMAutomation.Shared.Session;
using ZalriLio.Shared.OSAbstractions.Environment;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Time;

namespace Backend.Tests
{
    /// <summary>
    /// The DLM Automation services (005, 006, 007) in a container built as the PowerShell module
    /// builds it, running the built tool programs that App.config's ZalrilioToolsFolder names.
    /// </summary>
    public class DlmAutomationTests : IDisposable
    {
        /// <summary>
        /// Unique per instance, so tests running in parallel never share files; the recursive
        /// delete in Dispose removes everything under it.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "DlmAutomationTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Registered as the container's ILog, so what the resolved services warn about lands in
        /// its Warnings list.
        /// </summary>
        private readonly WarningLog m_Log = new WarningLog();
        private readonly IContainer m_Container;

        public DlmAutomationTests()
        {
            Directory.CreateDirectory(m_Folder);
            var builder = new ContainerBuilder();
            // What PowerShellModule registers from outside 001: CompareModule, the configuration
            // manager of the module's assembly (here the tests', for its App.config) and a log.
            builder.RegisterModule<CompareModule>();
            builder.RegisterInstance(new DefaultConfigurationManager(typeof(DlmAutomationTests).Assembly)).As<IConfigurationManager>();
            builder.RegisterInstance<ILog>(m_Log);
            m_Container = builder.Build();
        }

        public void Dispose()
        {
            // The container is disposed first, so the components it owns are disposed before the
            // folder is deleted.
            m_Container.Dispose();
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void EveryCmdletResolvesItsImplementationFromThePowerShellModule()
        {
            // Each cmdlet builds its scope with PowerShellModule (and so CompareModule) and resolves
            // its implementation from it, as it does when pwsh runs it.
            var cmdlets = typeof(ZalriLio.DLMAutomation.PowerShell.Modules.PowerShellModule).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(System.Management.Automation.Cmdlet).IsAssignableFrom(t) && t.GetMethod("ResolveImplementation") != null)
                .ToList();
            // Only non-abstract Cmdlet subclasses with a public ResolveImplementation method are
            // counted; adding or removing such a cmdlet changes this number.
            Assert.Equal(25, cmdlets.Count);
            foreach (var type in cmdlets)
            {
                // Each cmdlet needs a public parameterless constructor and must implement
                // IDisposable, or creating it or casting it fails the test.
                using (var cmdlet = (IDisposable)Activator.CreateInstance(type))
                {
                    // ResolveImplementation is called with no arguments; a null result, or any
                    // exception from the resolve, fails the test.
                    Assert.NotNull(type.GetMethod("ResolveImplementation").Invoke(cmdlet, null));
                }
            }
        }

        [Fact]
        public void ScriptBatchSplitterSplitsOnlyAtGoLinesOutsideStringsAndComments()
        {
            // The script puts GO inside a string, a nested block comment, a bracketed identifier
            // and a line comment, then has a lowercase go with a repeat count and a batch that is
            // only a comment.
            var script = "SELECT 'a\nGO\nb'\nGO\n/* one\nGO\n/* nested */\nGO */\nSELECT [x\nGO]\n-- GO\ngo 2\n-- only a comment\nGO\n";

            var batches = new ScriptBatchSplitter(script).GetBatches().ToList();

            // Only the standalone GO and the lowercase go 2 split the script, and the GO lines
            // themselves are dropped. The text before go 2 appears twice because the count repeats
            // that batch. The comment-only batch before the final GO yields nothing.
            Assert.Equal(new[] { "SELECT 'a\nGO\nb'\n", "/* one\nGO\n/* nested */\nGO */\nSELECT [x\nGO]\n-- GO\n", "/* one\nGO\n/* nested */\nGO */\nSELECT [x\nGO]\n-- GO\n" }, batches);
            // An unterminated string literal throws even though a complete batch comes before it;
            // ToList drives the whole enumeration inside Assert.Throws.
            Assert.Throws<SqlParseException>(() => new ScriptBatchSplitter("SELECT 1\nGO\nSELECT 'open\nGO\n").GetBatches().ToList());
            Assert.Throws<SqlParseException>(() => new ScriptBatchSplitter("/* open /* nested */").GetBatches().ToList());
        }

        [Fact]
        public void TestResultsExportAsJUnitAndTrx()
        {
            const string junit = "<testsuites><testsuite name=\"Sales\"><testcase classname=\"Sales\" name=\"test ok\" time=\"0.1\"/>" +
                "<testcase classname=\"Sales\" name=\"test bad\" time=\"0.2\"><failure message=\"Expected 1\" type=\"Failure\"/></testcase></testsuite></testsuites>";
            // The parsed results feed all three exports below.
            var results = m_Container.Resolve<ITestResultsParser>().Parse(junit);
            var exporter = m_Container.Resolve<ITestResultsExporter>();

            var junitPath = Path.Combine(m_Folder, "results.xml");
            // With the default format and a .xml path, the JUnit input is written back unchanged,
            // character for character.
            exporter.Export(results, junitPath, TestResultsFormat.Default, false);
            Assert.Equal(junit, File.ReadAllText(junitPath));

            var trxPath = Path.Combine(m_Folder, "results.trx");
            // The same default format with a .trx path writes a TRX document instead, so the
            // chosen format follows the file extension.
            exporter.Export(results, trxPath, TestResultsFormat.Default, false);
            XNamespace ns = "http://microsoft.com/schemas/VisualStudio/TeamTest/2010";
            var trx = XDocument.Load(trxPath);
            // The run name is the file name without its extension.
            Assert.Equal("results", trx.Root.Attribute("name").Value);
            var counters = trx.Descendants(ns + "Counters").Single();
            // Two test cases, one passing and one with a failure element, give these counters.
            Assert.Equal(new[] { "2", "1", "1" }, new[] { "total", "passed", "failed" }.Select(a => counters.Attribute(a).Value));
            var outcomes = trx.Descendants(ns + "UnitTestResult").ToDictionary(r => r.Attribute("testName").Value, r => r.Attribute("outcome").Value);
            Assert.Equal("Passed", outcomes["test ok"]);
            Assert.Equal("Failed", outcomes["test bad"]);
            // The failure's message attribute becomes the single Message element.
            Assert.Equal("Expected 1", trx.Descendants(ns + "Message").Single().Value);

            // trxPath exists after the previous export, and with the last argument false the
            // exporter refuses to write over it, even in a different format.
            var refused = Assert.Throws<TerminatingException>(() => exporter.Export(results, trxPath, TestResultsFormat.JUnit, false));
            Assert.Same(CoreErrors.FileAlreadyExists, refused.Error);
        }

        [Fact]
        public void LiveDatabaseEndsInTheToolsCannotConnectError()
        {
            var folder = WriteScriptsFolder("live", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL)"));
            var database = new DatabaseConnection("127.0.0.1", "Sales", new SQLCredential("sa", "secret".ConvertToSecureString()));

            var error = Assert.Throws<TerminatingException>(() => m_Container.Resolve<ISchemaEqualityChecker>()
                .IsScriptsFolderIdenticalToDatabase(folder, database, null, Options.Default, false, false, false));

            // The failed connection arrives as the resource-unavailable error, with the server and
            // database in the message and the same connection object as target.
            Assert.Equal(ZalriLioToolErrors.ResourceUnavailable.ErrorId, error.Error.ErrorId);
            Assert.Contains("Cannot connect to database 'Sales' on server '127.0.0.1'", error.Message);
            Assert.Same(database, error.TargetObject);

            // A failure to open the connection is mapped like any other SQL error, not thrown raw.
            var executing = Assert.Throws<TerminatingException>(() => m_Container.Resolve<ISqlExecutor>().ExecuteNonQuery(database, "SELECT 1", 5));
            // The SqlException from opening the connection is kept as the inner exception of the
            // TerminatingException.
            Assert.IsType<System.Data.SqlClient.SqlException>(executing.InnerException);
        }

        [Fact]
        public void MigrationsProjectBuildWithUnreachableShadowEndsInTheSchemaValidationErrorAndCleanRemovesItsOutput()
        {
            // The project imports its build targets through a property and keeps migrations under
            // Migrations. bin/Output already holds a package file from an earlier build, which
            // Clean must remove.
            var folder = WriteScriptsFolder("migrations", ("Shop.sqlproj", "<Project><PropertyGroup><DSP>Microsoft.Data.Tools.Schema.Sql.Sql140DatabaseSchemaProvider</DSP>" +
                "<DeployOnceSubFolder>Migrations</DeployOnceSubFolder></PropertyGroup><Import Project=\"$(ReadyRollTargetsPath)\" /></Project>"),
                ("Migrations/0001_Customer.sql", "-- <Migration ID=\"11111111-1111-1111-1111-111111111111\" />\nCREATE TABLE dbo.Customer (Id int NOT NULL)"),
                ("bin/Output/Shop_Package.sql", "-- an earlier build"));
            var project = Path.Combine(folder, "Shop.sqlproj");
            var properties = m_Container.Resolve<ReadyRollProjectPropertiesBuilder>().WithShadowServer("127.0.0.1,1").WithShadowName("Shop_Shadow")
                .WithShadowUserName("sa").WithShadowPassword("pw").WithBackupShadowDatabase(false).WithBuildArtifacts().Build();
            var runner = m_Container.Resolve<IMsBuildTaskRunner>();

            // The failed build surfaces as SchemaValidationError, and the connection failure
            // reaches ILog as a warning that contains ERROR.
            var error = Assert.Throws<TerminatingException>(() => runner.PerformBuild(project, properties));
            Assert.Same(CoreErrors.SchemaValidationError, error.Error);
            Assert.Contains(m_Log.Warnings, w => w.Contains("ERROR") && w.Contains("error occurred while establishing a connection to SQL Server"));

            // Clean runs after a failed build and still removes bin/Output, including the file
            // this build never wrote.
            runner.PerformClean(project, properties);
            Assert.False(Directory.Exists(Path.Combine(folder, "bin", "Output")));
        }

        public void StaticDataTablesAreFoundFromTheDataScriptsOfAFolderOnDisk()
        {
            var folder = WriteScriptsFolder("static", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int)"),
                ("Tables/dbo.Town.sql", "CREATE TABLE [dbo].[Town] ([Id] int)"),
                ("Data/dbo.Country_Data.sql", "INSERT INTO [dbo].[Country] ([Id]) VALUES (1)"));
            var files = new ZalriLio.Shared.OSAbstractions.File.FileSystem().GetFilesFromDisk(folder);
            var provider = new StaticDataTableNameProvider();

            Assert.Equal(new[] { "[dbo].[Country]" }, provider.GetStaticDataTableNames(new ScriptsFolder(files, SchemaSourceDescription.ForScriptsFolder(folder), DateTime.Now)));
            Assert.Equal(Path.Combine("Data", "dbo.Country_Data.sql"), provider.GetStaticDataFilePathFromTableName(files, "[dbo].[Country]"));
        }

        private string WriteScriptsFolder(string name, params (string Path, string Sql)[] files)
        {
            // Each file's parent directory is created as needed; with no files at all, the
            // returned folder doesn't exist on disk.
            var folder = Path.Combine(m_Folder, name);
            foreach (var file in files)
            {
                var path = Path.Combine(folder, file.Path);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.Sql);
            }
            return folder;
        }

        private sealed class WarningLog : ILog
        {
            /// <summary>
            /// Only warnings are kept; the other ILog methods discard their text.
            /// </summary>
            public List<string> Warnings { get; } = new List<string>();

            public void Debug(string text)
            {
            }

            public void Verbose(string text)
            {
            }

            public void Info(string text)
            {
            }

            public void Warning(string text) => Warnings.Add(text);

            public void Progress(string activity, string status, int percentComplete)
            {
            }
        }
    }
}
