/*
 * Resolves services from a lifetime scope opened on the shared engine container with an
 * MsBuildModule. It runs them on project files and snapshots written to a per-test temporary
 * folder. Database work targets connection strings that can't connect, so the tests check how each
 * service fails: the result it returns, the exceptions and Info messages that RecordingBuildOutput
 * captures, and the files it doesn't write. LoadProject turns a .sqlproj written by WriteProject
 * into the database project most tests start from. Each test disposes its scope and deletes its
 * folder, and the shared container stays in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using Microsoft.Build.Evaluation;
using ReadyRoll.Comparison;
using ReadyRoll.MsBuild;
using ReadyRoll.MsBuild.Contracts;
using Xunit;
using ZalriLio.Versioning.Core.BuildExecution;
using ZalriLio.Versioning.Core.BuildExecution.Deploying;
using ZalriLio.Versioning.Core.BuildExecution.Patching;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.DatabaseRefresh;
using ZalriLio.Versioning.Core.EngineFacade;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings;
using ZalriLio.Versioning.Core.Reports;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.SnapshotPackaging;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;

namespace Backend.Tests
{
    public sealed class VersioningCoreIITests : IDisposable
    {
        /// <summary>
        /// Loopback port 1 with a two-second connect timeout, so every attempt fails quickly
        /// instead of waiting out a longer timeout.
        /// </summary>
        private const string UnreachableServer = "Data Source=127.0.0.1,1;Initial Catalog=Sales;User ID=sa;Password=none;Connect Timeout=2";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Passed to MsBuildModule, which makes it the scope's build output and logger.
        /// </summary>
        private readonly RecordingBuildOutput _output = new RecordingBuildOutput();
        private readonly ILifetimeScope _scope;

        public VersioningCoreIITests()
        {
            Directory.CreateDirectory(_folder);
            // As the DLM Automation engine opens it: the module also locates MSBuild.
            var module = new MsBuildModule(_output);
            // A child scope, so the module's registrations go away with it while
            // EngineContainer.Instance stays shared by every test.
            _scope = EngineContainer.Instance.BeginLifetimeScope(b => b.RegisterModule(module));
        }

        public void Dispose()
        {
            _scope.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void EngineScopeWithMsBuildModule_ResolvesEveryServiceTheDlmEngineUses()
        {
            Assert.NotNull(_scope.Resolve<IDatabaseProjectProvider>());
            Assert.NotNull(_scope.Resolve<ITaskPerformer<PatchTaskRequest, PatchTaskResult>>());
            Assert.NotNull(_scope.Resolve<ITaskPerformer<DeployTaskRequest, TaskResult>>());
            Assert.NotNull(_scope.Resolve<IMigrationLogStateRetriever>());
            // Both interfaces resolve to the one recording instance, so messages sent through
            // either one can be asserted.
            Assert.Same(_output, _scope.Resolve<IBuildOutput>());
            Assert.Same(_output, _scope.Resolve<ILogger>());
        }

        [Fact]
        public void SqlProj_LoadsThroughProjectProvider_AndUpdaterWritesAChangedSettingBack()
        {
            // Only property elements; WriteProject wraps them in a Project and a PropertyGroup.
            var projectPath = WriteProject("<MigrationLogSchemaName>deploy</MigrationLogSchemaName>" +
                "<MigrationOrdering>SemanticVersioning</MigrationOrdering><DeployOnceSubFolder>Changes</DeployOnceSubFolder>");

            var project = LoadProject(projectPath, UnreachableServer);

            Assert.Equal("deploy", project.Settings.MigrationLogSchemaName);
            Assert.Equal(MigrationOrderingStrategy.SemanticVersioning, project.Settings.MigrationOrderingStrategy);
            // Not set in the file; the value is derived from the SemanticVersioning ordering.
            Assert.Equal(MigrationVersioningStrategy.SemanticVersioning, project.Settings.MigrationVersioningStrategy);
            Assert.Equal("Changes", project.Settings.DeployOnceSubFolder);
            Assert.Equal(_folder, project.ProjectRootFolder.FullName);

            project.Settings.MigrationOrderingStrategy = MigrationOrderingStrategy.FilePath;
            // UpdateSettings writes the changed value into the project file on disk, which the
            // reload below reads.
            _scope.Resolve<IMsBuildSettingsUpdater>().UpdateSettings(project.Settings, projectPath);

            Assert.Contains("<MigrationOrdering>FilePath</MigrationOrdering>", File.ReadAllText(projectPath));
            Assert.Equal(MigrationOrderingStrategy.FilePath, LoadProject(projectPath, UnreachableServer).Settings.MigrationOrderingStrategy);
            // Versioning follows ordering: only semantic-version ordering is versioned.
            Assert.Equal(MigrationVersioningStrategy.None, project.Settings.MigrationVersioningStrategy);
        }

        [Fact]
        public void SqlProj_LegacySemverFlag_MapsToSemanticVersioningOrdering()
        {
            // The older boolean property maps onto the ordering enum.
            var projectPath = WriteProject("<DeployOnceUseSemver>True</DeployOnceUseSemver>");

            Assert.Equal(MigrationOrderingStrategy.SemanticVersioning, LoadProject(projectPath, UnreachableServer).Settings.MigrationOrderingStrategy);
            // With no ordering property at all, ordering falls back to FileName.
            Assert.Equal(MigrationOrderingStrategy.FileName, LoadProject(WriteProject(""), UnreachableServer).Settings.MigrationOrderingStrategy);
        }

        [Fact]
        public void SnapshotPackage_GeneratedAndExtracted_GivesTheSameBytes()
        {
            var snapshot = new FileInfo(Path.Combine(_folder, "model.snp"));
            // 5000 bytes from i*7 narrowed to a byte, so the values wrap: i = 37 gives 259, stored
            // as 3.
            var bytes = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(snapshot.FullName, bytes);
            var packagePath = Path.Combine(_folder, "snapshot.nupkg");
            var package = _scope.Resolve<ISnapshotPackage>();

            package.Generate(packagePath, snapshot);
            // Extract treats this path as a folder and writes the snapshot into it as
            // snapshot.snp, although the source file was model.snp.
            var extracted = new FileInfo(Path.Combine(_folder, "out"));
            package.Extract(new FileInfo(packagePath), extracted);

            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(extracted.FullName, "snapshot.snp")));
            using (var stream = File.OpenRead(packagePath))
            using (var retrieved = package.Retrieve(stream))
            using (var copy = new MemoryStream())
            {
                // Retrieve reads the same bytes straight from the package stream without
                // extracting them to disk.
                retrieved.CopyTo(copy);
                Assert.Equal(bytes, copy.ToArray());
            }
            // a b.snp was never written, and generating a package from it throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => package.Generate(packagePath, new FileInfo(Path.Combine(_folder, "a b.snp"))));

            // A target that can't be reached has no stored snapshot to compare with.
            Assert.Null(_scope.Resolve<ISnapshotComparison>().SnapshotPackageToStoredTargetSnapshot(null, null, new FileInfo(packagePath),
                new DatabaseConnectionInfo(UnreachableServer, UnreachableServer), new DatabaseProjectSettings(), null));
        }

        [Fact]
        public void PatchPerformer_WithUnreachableTarget_EndsInTheConnectionError()
        {
            // An empty property group, so the project takes default settings.
            var project = LoadProject(WriteProject(""), UnreachableServer);
            var performer = _scope.Resolve<ITaskPerformer<PatchTaskRequest, PatchTaskResult>>();

            // Artifact names and an output directory are given, but the unreachable target ends
            // the task before any artifact is written.
            var result = performer.Execute(new PatchTaskRequest
            {
                DatabaseProject = project, ConnectionString = UnreachableServer, DatabaseName = "Sales", ReportStyle = "Interactive",
                OutputDirectory = Path.Combine(_folder, "artifacts"), PatchScriptName = "Patch.sql", SkipDeployPreview = true,
                DriftReportFileName = "Drift.html", DriftSyncScriptFileName = "DriftSync.sql"
            }, CancellationToken.None);

            // The failure comes back through the result and the output rather than as a throw, and
            // exactly one exception reaches the output: the SqlException from connecting.
            Assert.False(result.Succeeded);
            Assert.IsType<System.Data.SqlClient.SqlException>(Assert.Single(_output.Exceptions));
            Assert.False(File.Exists(Path.Combine(_folder, "artifacts", "Patch.sql")));
        }

        [Theory]
        [InlineData("", "localhost,1", "Resetting")]
        [InlineData("", "127.0.0.1,1", "Backing-up")]
        [InlineData("<BuildOptionSkipLocalSqlBackup>False</BuildOptionSkipLocalSqlBackup>", "localhost,1", "Backing-up")]
        [InlineData("<BuildOptionSkipLocalSqlBackup>False</BuildOptionSkipLocalSqlBackup>", @"(localdb)\Dev", "Resetting")]
        public void ShadowReset_BacksUpUnlessSkippedForALocalServer_AndNeverOnLocalDb(string properties, string server, string expected)
        {
            // The same two-second timeout, so the drop attempt fails quickly after its first
            // message.
            var shadow = $"Data Source={server};Initial Catalog=Shadow;User ID=sa;Password=none;Connect Timeout=2";
            var project = LoadProject(WriteProject(properties), shadow);

            // The drop throws because no server answers; the test cares about the single Info
            // message written before that.
            Assert.ThrowsAny<Exception>(() => _scope.Resolve<IShadowDeploymentService>().DropShadowDatabase(new DatabaseConnectionInfo(shadow, shadow),
                project.Settings, _folder, CancellationToken.None, _scope.Resolve<ISqlCmdLoggingStrategy>()));
            Assert.StartsWith(expected, _output.Messages.Single().Trim());
        }

        [Fact]
        public void SimpleReport_ListsSelectedDifferencesWithTheirScripts()
        {
            // Two empty databases; the differences are added by hand.
            var differences = new DatabaseDifferences(new Database(), new Database());
            var changed1 = new DatabaseObject { Owner = "dbo", Name = "Orders", Type = DatabaseObjectType.View, Script = "CREATE VIEW dbo.Orders AS SELECT 1 AS A" };
            var changed2 = new DatabaseObject { Owner = "dbo", Name = "Orders", Type = DatabaseObjectType.View, Script = "CREATE VIEW dbo.Orders AS SELECT 2 AS A" };
            var added = new DatabaseObject { Owner = "dbo", Name = "Lines", Type = DatabaseObjectType.Table, Script = "CREATE TABLE dbo.Lines (Id int)" };
            var unselected = new DatabaseObject { Owner = "dbo", Name = "Hidden", Type = DatabaseObjectType.Table, Script = "CREATE TABLE dbo.Hidden (Id int)" };
            // Both sides of the changed view contribute their scripts, so SELECT 1 and SELECT 2
            // both appear.
            differences.Add(new DatabaseDifference(changed1, changed2, DatabaseDifferenceType.Different) { Selected = true });
            differences.Add(new DatabaseDifference(added, null, DatabaseDifferenceType.InConnection) { Selected = true });
            // This difference isn't Selected, so the report leaves it out and Hidden never
            // appears.
            differences.Add(new DatabaseDifference(unselected, null, DatabaseDifferenceType.InConnection));

            var html = _scope.Resolve<IHtmlReportGenerator>().CreateSimpleHtmlReport(differences, ReadyRoll.Comparison.Facade.ComparisonOptions.Default,
                new ConnectionStringProperties("127.0.0.1", "Sales"));

            // The report names the target as server and database joined by a dot.
            Assert.Contains("127.0.0.1.Sales", html);
            Assert.Contains("dbo.Orders", html);
            Assert.Contains("dbo.Lines", html);
            Assert.Contains("SELECT 1 AS A", html);
            Assert.Contains("SELECT 2 AS A", html);
            // The difference type shows up in lower case: as the row class different and as
            // inconnection.
            Assert.Contains("<tr class=\"different\">", html);
            Assert.Contains("inconnection", html);
            Assert.DoesNotContain("Hidden", html);
        }

        private string WriteProject(string properties)
        {
            // A fresh GUID file name on each call, so several projects can sit in one test folder.
            var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".sqlproj");
            // properties is raw XML placed unescaped inside the PropertyGroup.
            File.WriteAllText(path, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup>" + properties + "</PropertyGroup></Project>");
            return path;
        }

        private IDatabaseProject LoadProject(string projectPath, string connectionString)
        {
            // A new ProjectCollection on each call makes every load read the file from disk; that
            // is how a reload sees what UpdateSettings wrote.
            var instance = new ProjectCollection().LoadProject(projectPath).CreateProjectInstance();
            // The same connection string fills both connection-info arguments.
            return _scope.Resolve<IDatabaseProjectProvider>().CreateDatabaseProject(_folder,
                new DatabaseConnectionInfo(connectionString, connectionString), null, instance);
        }

        private sealed class RecordingBuildOutput : IBuildOutput
        {
            /// <summary>
            /// Filled by Error with an exception and by UnexpectedException; the other error and
            /// warning overloads are dropped.
            /// </summary>
            public List<Exception> Exceptions { get; } = new List<Exception>();

            /// <summary>
            /// Only Info messages are recorded; the shadow-reset test reads exactly one with
            /// Single.
            /// </summary>
            public List<string> Messages { get; } = new List<string>();

            public void Detailed(string message) { }

            public void Info(string message) => Messages.Add(message);

            public void Warn(string message) { }

            public void Error(string message) { }

            public void Error(string message, Exception e) => Exceptions.Add(e);

            public void Error(string filePath, string message, int line = 0, int column = 0) { }

            public void Warn(string filePath, string message) { }

            public void UnexpectedException(string message, Exception e, string filePath = null) => Exceptions.Add(e);
        }
    }
}
