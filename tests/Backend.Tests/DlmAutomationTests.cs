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
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "DlmAutomationTests-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer m_Container;

        public DlmAutomationTests()
        {
            Directory.CreateDirectory(m_Folder);
            var builder = new ContainerBuilder();
            // What PowerShellModule registers from outside 001: CompareModule, the configuration
            // manager of the module's assembly (here the tests', for its App.config) and a log.
            builder.RegisterModule<CompareModule>();
            builder.RegisterInstance(new DefaultConfigurationManager(typeof(DlmAutomationTests).Assembly)).As<IConfigurationManager>();
            builder.RegisterInstance<ILog>(new NullLog());
            m_Container = builder.Build();
        }

        public void Dispose()
        {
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
            Assert.Equal(25, cmdlets.Count);
            foreach (var type in cmdlets)
            {
                using (var cmdlet = (IDisposable)Activator.CreateInstance(type))
                {
                    Assert.NotNull(type.GetMethod("ResolveImplementation").Invoke(cmdlet, null));
                }
            }
        }

        [Fact]
        public void ScriptsFolderReleaseIsExportedAndImportedAgain()
        {
            var source = WriteScriptsFolder("source", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL, [Name] nvarchar(50) NULL)"),
                ("Views/dbo.Names.sql", "CREATE VIEW [dbo].[Names] AS SELECT [Name] FROM [dbo].[Country]"));
            var target = WriteScriptsFolder("target", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL)"));

            var release = m_Container.Resolve<ISqlSourceControlReleaseArtifactGenerator>().GenerateReleaseArtifact(
                new List<ISchemaSource> { new ScriptsFolderPath(target) }, new ScriptsFolderPath(source), null, null,
                TransactionIsolationLevel.Serializable, false, false, false, () => { }, false, WarningSeverity.None);

            Assert.Contains("CREATE VIEW [dbo].[Names]", release.UpdateSql);
            Assert.Contains("DROP TABLE [dbo].[Country]", release.UpdateSql);
            Assert.Contains("The table [dbo].[Country] is dropped and rebuilt", release.Warnings.Single().Details);
            Assert.Contains("[dbo].[Names]", release.ReportHtml);

            var exported = Path.Combine(m_Folder, "release");
            m_Container.Resolve<IReleaseArtifactExporter>().Export(release, new ExportReleaseArtifactParameters(exported, OutputFormat.Folder, false, () => { }));
            Assert.Equal(release.UpdateSql, File.ReadAllText(Path.Combine(exported, "Update.sql")));
            Assert.Contains("[dbo].[Names]", File.ReadAllText(Path.Combine(exported, "Reports", "Changes.html")));

            var imported = Assert.IsType<DatabaseRelease>(m_Container.Resolve<IReleaseArtifactImporter>().Import(exported, "Path"));
            Assert.Equal(release.UpdateSql, imported.UpdateSql);
            Assert.Equal(release.Source.Files.Keys.OrderBy(k => k), imported.Source.Files.Keys.OrderBy(k => k));
        }

        [Theory]
        [InlineData(BuildArtifactOutputFormat.NuGet, "Sales.1.2.0.nupkg")]
        [InlineData(BuildArtifactOutputFormat.Zip, "Sales.zip")]
        public void PackageFromScriptsFolderIsExportedAndImportedAgain(BuildArtifactOutputFormat format, string fileName)
        {
            var folder = WriteScriptsFolder("package", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL)"));
            var project = m_Container.Resolve<IProjectValidator>().ManualValidateProject(folder);
            var package = Assert.IsType<DatabasePackage>(m_Container.Resolve<IBuildArtifactCreator>().Create(project,
                new BuildArtifactMetadata("Sales", "1.2.0", "The sales database"), null));

            var path = m_Container.Resolve<IBuildArtifactExporter>().Export(Path.Combine(m_Folder, "out"), package, false, format, () => { });
            Assert.Equal(Path.Combine(m_Folder, "out", fileName), path);

            var imported = Assert.IsType<DatabasePackage>(m_Container.Resolve<IBuildArtifactImporter>().Import(path));
            Assert.Equal("Sales", imported.Id);
            Assert.Equal("1.2.0", imported.Version);
            Assert.Equal(package.ScriptsFolder.Files.Single().Value, imported.ScriptsFolder.Files.Single().Value);
        }

        [Fact]
        public void ScriptBatchSplitterSplitsOnlyAtGoLinesOutsideStringsAndComments()
        {
            var script = "SELECT 'a\nGO\nb'\nGO\n/* one\nGO\n/* nested */\nGO */\nSELECT [x\nGO]\n-- GO\ngo 2\n-- only a comment\nGO\n";

            var batches = new ScriptBatchSplitter(script).GetBatches().ToList();

            Assert.Equal(new[] { "SELECT 'a\nGO\nb'\n", "/* one\nGO\n/* nested */\nGO */\nSELECT [x\nGO]\n-- GO\n", "/* one\nGO\n/* nested */\nGO */\nSELECT [x\nGO]\n-- GO\n" }, batches);
            Assert.Throws<SqlParseException>(() => new ScriptBatchSplitter("SELECT 1\nGO\nSELECT 'open\nGO\n").GetBatches().ToList());
            Assert.Throws<SqlParseException>(() => new ScriptBatchSplitter("/* open /* nested */").GetBatches().ToList());
        }

        [Fact]
        public void TestResultsExportAsJUnitAndTrx()
        {
            const string junit = "<testsuites><testsuite name=\"Sales\"><testcase classname=\"Sales\" name=\"test ok\" time=\"0.1\"/>" +
                "<testcase classname=\"Sales\" name=\"test bad\" time=\"0.2\"><failure message=\"Expected 1\" type=\"Failure\"/></testcase></testsuite></testsuites>";
            var results = m_Container.Resolve<ITestResultsParser>().Parse(junit);
            var exporter = m_Container.Resolve<ITestResultsExporter>();

            var junitPath = Path.Combine(m_Folder, "results.xml");
            exporter.Export(results, junitPath, TestResultsFormat.Default, false);
            Assert.Equal(junit, File.ReadAllText(junitPath));

            var trxPath = Path.Combine(m_Folder, "results.trx");
            exporter.Export(results, trxPath, TestResultsFormat.Default, false);
            XNamespace ns = "http://microsoft.com/schemas/VisualStudio/TeamTest/2010";
            var trx = XDocument.Load(trxPath);
            Assert.Equal("results", trx.Root.Attribute("name").Value);
            var counters = trx.Descendants(ns + "Counters").Single();
            Assert.Equal(new[] { "2", "1", "1" }, new[] { "total", "passed", "failed" }.Select(a => counters.Attribute(a).Value));
            var outcomes = trx.Descendants(ns + "UnitTestResult").ToDictionary(r => r.Attribute("testName").Value, r => r.Attribute("outcome").Value);
            Assert.Equal("Passed", outcomes["test ok"]);
            Assert.Equal("Failed", outcomes["test bad"]);
            Assert.Equal("Expected 1", trx.Descendants(ns + "Message").Single().Value);

            var refused = Assert.Throws<TerminatingException>(() => exporter.Export(results, trxPath, TestResultsFormat.JUnit, false));
            Assert.Same(CoreErrors.FileAlreadyExists, refused.Error);
        }

        [Fact]
        public void SerialActivationIsRefusedWithItsError()
        {
            var error = Assert.Throws<TerminatingException>(() => m_Container.Resolve<ILicensingFacade>().ActivateSerialNumber("123-456-789"));

            Assert.Same(ZalriLioToolErrors.SerialNumberActivationError, error.Error);
            Assert.Contains("123-456-789", error.Message);
            Assert.Contains("exit code 35: Invalid license", error.Message);
            Assert.Contains("licensing service", error.Message);
        }

        [Fact]
        public void LiveDatabaseEndsInTheToolsCannotConnectError()
        {
            var folder = WriteScriptsFolder("live", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL)"));
            var database = new DatabaseConnection("127.0.0.1", "Sales", new SQLCredential("sa", "secret".ConvertToSecureString()));

            var error = Assert.Throws<TerminatingException>(() => m_Container.Resolve<ISchemaEqualityChecker>()
                .IsScriptsFolderIdenticalToDatabase(folder, database, null, Options.Default, false, false, false));

            Assert.Equal(ZalriLioToolErrors.ResourceUnavailable.ErrorId, error.Error.ErrorId);
            Assert.Contains("Cannot connect to database 'Sales' on server '127.0.0.1'", error.Message);
            Assert.Same(database, error.TargetObject);
        }

        [Fact]
        public void MigrationsProjectBuildWithUnreachableShadowEndsInTheSchemaValidationErrorAndCleanRemovesItsOutput()
        {
            var folder = WriteScriptsFolder("migrations", ("Shop.sqlproj", "<Project><PropertyGroup><DSP>Microsoft.Data.Tools.Schema.Sql.Sql140DatabaseSchemaProvider</DSP>" +
                "<DeployOnceSubFolder>Migrations</DeployOnceSubFolder></PropertyGroup><Import Project=\"$(ReadyRollTargetsPath)\" /></Project>"),
                ("Migrations/0001_Customer.sql", "-- <Migration ID=\"11111111-1111-1111-1111-111111111111\" />\nCREATE TABLE dbo.Customer (Id int NOT NULL)"),
                ("bin/Output/Shop_Package.sql", "-- an earlier build"));
            var project = Path.Combine(folder, "Shop.sqlproj");
            var log = new WarningLog();
            using (var scope = m_Container.BeginLifetimeScope(b => b.RegisterInstance<ILog>(log)))
            {
                var properties = scope.Resolve<ReadyRollProjectPropertiesBuilder>().WithShadowServer("127.0.0.1,1").WithShadowName("Shop_Shadow")
                    .WithShadowUserName("sa").WithShadowPassword("pw").WithBackupShadowDatabase(false).WithBuildArtifacts().Build();
                var runner = scope.Resolve<IMsBuildTaskRunner>();

                var error = Assert.Throws<TerminatingException>(() => runner.PerformBuild(project, properties));
                Assert.Same(CoreErrors.SchemaValidationError, error.Error);
                Assert.Contains(log.Warnings, w => w.Contains("ERROR") && w.Contains("error occurred while establishing a connection to SQL Server"));

                runner.PerformClean(project, properties);
                Assert.False(Directory.Exists(Path.Combine(folder, "bin", "Output")));
            }
        }

        [Fact]
        public void ScriptsFoldersCompareIdenticalOrNot()
        {
            var checker = m_Container.Resolve<ISchemaEqualityChecker>();
            var one = WriteScriptsFolder("one", ("Tables/dbo.T.sql", "CREATE TABLE dbo.T (Id int) -- a comment"));
            var two = WriteScriptsFolder("two", ("Tables/dbo.T.sql", "CREATE TABLE [dbo].[T]\n(\n  [Id] int\n)"));
            var three = WriteScriptsFolder("three", ("Tables/dbo.T.sql", "CREATE TABLE [dbo].[T] ([Id] bigint)"));

            Assert.True(checker.IsScriptsFolderIdenticalToScriptsFolder(one, one, null, Options.Default, false, false));
            Assert.False(checker.IsScriptsFolderIdenticalToScriptsFolder(two, three, null, Options.Default, false, false));
        }

        [Fact]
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

        private sealed class NullLog : ILog
        {
            public void Debug(string text)
            {
            }

            public void Verbose(string text)
            {
            }

            public void Info(string text)
            {
            }

            public void Warning(string text)
            {
            }

            public void Progress(string activity, string status, int percentComplete)
            {
            }
        }
    }
}
