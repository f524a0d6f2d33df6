/*
 * Runs the versioning engine on script folders written to a temp project folder. The tests check a
 * package script that runs each migration once, in order, between the pre- and post-deployment
 * scripts; a syntax error reported with its file and line; and semantic-version folders ordered by
 * version. The constructor builds one Autofac container from the engine's six modules with a
 * logger that discards everything, and Dispose disposes it and deletes the folder. Tests write
 * scripts with WriteScript and build settings with CreateSettings. LoadScripts then loads, parses
 * and validates them for a database named Shop at Sql140, and GeneratePackageScript does the same
 * before writing the package script to a string.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using Xunit;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Container;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Container;
using ZalriLio.Versioning.Engine.Core.Filesystem.Container;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Container;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Container;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.PackageScript;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Container;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace Backend.Tests
{
    public sealed class VersioningEngineTests : IDisposable
    {
        /// <summary>
        /// Fixed migration IDs, so the script can be searched for the guard of each migration.
        /// </summary>
        private const string FirstId = "11111111-1111-1111-1111-111111111111";
        private const string SecondId = "22222222-2222-2222-2222-222222222222";

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder;
        /// WriteScript creates it on first use.
        /// </summary>
        private readonly string _projectFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly IContainer _container;

        public VersioningEngineTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<ArtifactGenerationModule>();
            builder.RegisterModule<DatabaseInteractionModule>();
            builder.RegisterModule<DeploymentScriptGenerationModule>();
            builder.RegisterModule<FilesystemModule>();
            builder.RegisterModule<ProjectManipulationModule>();
            builder.RegisterModule<TransactSqlValidationModule>();
            // Discards every log message, so the modules need no real logger.
            builder.RegisterInstance(new NullLogger()).As<ILogger>();
            _container = builder.Build();
        }

        public void Dispose()
        {
            _container.Dispose();
            Directory.Delete(_projectFolder, true);
        }

        [Fact]
        public void PackageScript_RunsEachMigrationOnceInOrder_WithTheProgrammableObjectAndPrePostScripts()
        {
            // 0002 is written before 0001, so the order in the script must come from the file
            // names, not from the writing order.
            WriteScript("Migrations/0002_AddColumn.sql", $"-- <Migration ID=\"{SecondId}\" />\nALTER TABLE dbo.Customer ADD Email NVARCHAR(200) NULL;\nGO\nUPDATE dbo.Customer SET Email = 'n/a';");
            WriteScript("Migrations/0001_CreateTable.sql", $"-- <Migration ID=\"{FirstId}\" />\nCREATE TABLE dbo.Customer (Id INT NOT NULL PRIMARY KEY);");
            WriteScript("Programmable Objects/dbo.GetCustomers.sql", "CREATE OR ALTER VIEW dbo.CustomerView AS SELECT Id FROM dbo.Customer;");
            WriteScript("Pre-Deployment/01_Pre.sql", "PRINT 'pre-deployment step';");
            WriteScript("Post-Deployment/01_Post.sql", "PRINT 'post-deployment step';");
            var settings = CreateSettings(MigrationOrderingStrategy.FileName, MigrationVersioningStrategy.None);

            var script = GeneratePackageScript(settings);

            var first = script.IndexOf("CREATE TABLE dbo.Customer", StringComparison.Ordinal);
            var second = script.IndexOf("ALTER TABLE dbo.Customer ADD Email", StringComparison.Ordinal);
            // Pre-deployment comes before the first migration, the first before the second, and
            // post-deployment after the second.
            Assert.True(script.IndexOf("pre-deployment step", StringComparison.Ordinal) is var pre && pre >= 0 && pre < first);
            Assert.True(first >= 0 && first < second);
            Assert.True(script.IndexOf("post-deployment step", StringComparison.Ordinal) > second);
            Assert.Contains("CREATE OR ALTER VIEW dbo.CustomerView", script);
            // Each migration's text appears exactly once in the script.
            Assert.Single(Occurrences(script, "CREATE TABLE dbo.Customer"));
            Assert.Single(Occurrences(script, "ALTER TABLE dbo.Customer ADD Email"));
            // The single quotes are doubled, which shows that the migration text is carried inside
            // a quoted SQL string.
            Assert.Contains("UPDATE dbo.Customer SET Email = ''n/a''", script);
            foreach (var id in new[] { FirstId, SecondId })
            {
                // Searches back from each migration's body for the nearest check on its
                // migration_id. Within 200 characters after that check the script must contain SET
                // NOEXEC ON, which stops the following batches from executing.
                var guard = script.LastIndexOf($"[migration_id] = '{id}'", script.IndexOf(id == FirstId ? "CREATE TABLE dbo.Customer" : "ALTER TABLE dbo.Customer ADD Email", StringComparison.Ordinal), StringComparison.Ordinal);
                Assert.True(guard > 0, $"migration {id} is not guarded by its id");
                Assert.Contains("SET NOEXEC ON", script.Substring(guard, 200));
            }
        }

        [Fact]
        public void MigrationWithSyntaxError_FailsValidation_NamingTheFile()
        {
            WriteScript("Migrations/0001_Broken.sql", $"-- <Migration ID=\"{FirstId}\" />\nCREATE TABLE dbo.Customer (Id INT NOT NULL PRIMARY KEY;");
            var settings = CreateSettings(MigrationOrderingStrategy.FileName, MigrationVersioningStrategy.None);

            // ThrowsAny accepts FileException or any type derived from it.
            var exception = Assert.ThrowsAny<FileException>(() => LoadScripts(settings));

            var error = Assert.Single(exception.Errors);
            Assert.Equal(Path.Combine(_projectFolder, "Migrations", "0001_Broken.sql"), error.FilePath);
            Assert.Equal(2, error.Line);
        }

        [Fact]
        public void SemanticVersioning_OrdersMigrationFoldersByVersion()
        {
            // Folder names are versions: 1.10.0, 1.2.0 and the prerelease 1.2.0-beta, written out
            // of order.
            WriteScript("Migrations/1.10.0/001_Ten.sql", $"-- <Migration ID=\"{Guid.NewGuid()}\" />\nSELECT 10;");
            WriteScript("Migrations/1.2.0/002_TwoB.sql", $"-- <Migration ID=\"{Guid.NewGuid()}\" />\nSELECT 22;");
            WriteScript("Migrations/1.2.0/001_TwoA.sql", $"-- <Migration ID=\"{Guid.NewGuid()}\" />\nSELECT 21;");
            WriteScript("Migrations/1.2.0-beta/001_Beta.sql", $"-- <Migration ID=\"{Guid.NewGuid()}\" />\nSELECT 1;");
            var settings = CreateSettings(MigrationOrderingStrategy.SemanticVersioning, MigrationVersioningStrategy.SemanticVersioning);

            var parsedScripts = LoadScripts(settings);

            // Semantic order puts the prerelease before 1.2.0, and 1.2.0 before 1.10.0 because
            // parts compare as numbers, not text; inside a folder the files go by name.
            Assert.Equal(new[] { "001_Beta.sql", "001_TwoA.sql", "002_TwoB.sql", "001_Ten.sql" },
                parsedScripts.DeployOnceMigrations.Select(x => Path.GetFileName(x.Migration.DisplayName)));
            // The baseline is the lowest folder version and the last migration version is the
            // highest.
            Assert.Equal("1.2.0-beta", parsedScripts.BaselineVersion.ToString());
            Assert.Equal("1.10.0", parsedScripts.LastMigrationVersion.ToString());
        }

        private ZalriLio.Versioning.Engine.Api.Validation.ParsedScripts LoadScripts(DatabaseProjectSettings settings)
        {
            var projectFileSystemInfo = new ProjectFileSystemInfo(_projectFolder, settings);
            return _container.Resolve<IScriptsLoader>().LoadAndParseAndValidateScripts(
                projectFileSystemInfo, new ValidationDatabaseInfo("Shop", SqlDsp.Sql140), settings);
        }

        private string GeneratePackageScript(DatabaseProjectSettings settings)
        {
            var parsedScripts = LoadScripts(settings);
            using (var writer = new StringWriter())
            {
                _container.Resolve<IPackageScriptGenerationService>()
                    .GeneratePackageDeploymentScript(writer, parsedScripts, settings, "Shop", SqlDsp.Sql140, false);
                return writer.ToString();
            }
        }

        private DatabaseProjectSettings CreateSettings(MigrationOrderingStrategy ordering, MigrationVersioningStrategy versioning)
        {
            // These folder names must match the paths passed to WriteScript.
            // DeployChangesForProgrammableObjects brings the Programmable Objects scripts into the
            // package.
            return new DatabaseProjectSettings
            {
                DeployOnceSubFolder = "Migrations",
                DeployChangesSubFolder = "Programmable Objects",
                PreDeploymentSubFolder = "Pre-Deployment",
                PostDeploymentSubFolder = "Post-Deployment",
                SchemaModelSubFolder = "Schema-Model",
                DeployChangesForProgrammableObjects = true,
                MigrationLogSchemaName = "dbo",
                DatabasePackageVersion = "1.0.0",
                MigrationOrderingStrategy = ordering,
                MigrationVersioningStrategy = versioning
            };
        }

        private void WriteScript(string relativePath, string contents)
        {
            var path = Path.Combine(_projectFolder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, contents);
        }

        private static int[] Occurrences(string text, string value)
        {
            // Every index where value starts, by ordinal comparison, overlapping matches included;
            // near the end, the shorter remainder can never equal value.
            return Enumerable.Range(0, text.Length).Where(i => string.CompareOrdinal(text, i, value, 0, value.Length) == 0).ToArray();
        }

        private sealed class NullLogger : ILogger
        {
            public void Detailed(string message) { }
            public void Info(string message) { }
            public void Warn(string message) { }
            public void Error(string message) { }
            public void Error(string message, Exception e) { }
        }
    }
}
