using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Autofac;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using Xunit;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.Connections.Container;
using ZalriLio.Versioning.Core.Dependencies;
using ZalriLio.Versioning.Core.Infrastructure.Container;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.SqlCommandExecution;
using ZalriLio.Versioning.Core.SqlCommandExecution.Container;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.SqlCompare;
using ZalriLio.Versioning.Core.SqlCompare.Container;
using ZalriLio.Versioning.Core.TransactSql;
using ZalriLio.Versioning.Core.TransactSql.Container;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.Container;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Container;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.LocalDb;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Container;

namespace Backend.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own container and temp
    /// folder, and files written by one test never reach another.
    /// </summary>
    public sealed class VersioningCoreTests : IDisposable
    {
        /// <summary>
        /// Connecting here is expected to fail, as the sqlcmd test asserts; Connect Timeout=2 caps
        /// how long that failure takes.
        /// </summary>
        private const string UnreachableServer = "Data Source=127.0.0.1,1;Initial Catalog=Sales;User ID=sa;Password=none;Connect Timeout=2";

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so instances running in parallel
        /// never share a folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly FakeMigrationLogHelpers _migrationLogHelpers = new FakeMigrationLogHelpers();
        private readonly IContainer _container;

        public VersioningCoreTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<ConnectionsModule>();
            builder.RegisterModule<DatabaseInteractionModule>();
            builder.RegisterModule<InfrastructureModule>();
            builder.RegisterModule<SqlCommandExecutionModule>();
            builder.RegisterModule<SqlCompareModule>();
            builder.RegisterModule<TransactSqlModule>();
            builder.RegisterModule<TransactSqlValidationModule>();
            builder.RegisterModule<VersioningProjectMigrationsModule>();
            // If a module also registers IMigrationLogHelpers, this later registration wins,
            // because Autofac resolves the last one registered.
            builder.RegisterInstance(_migrationLogHelpers).As<IMigrationLogHelpers>();
            _container = builder.Build();
            // Created only after the container builds; Dispose removes it recursively along with
            // everything the tests write under it.
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            _container.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void MakeScriptRerunnable_GuardsCreateTableWithAnExistenceCheck()
        {
            // Only the batch holding CREATE TABLE gains a guard; the SET batch before GO stays as
            // written. The guard brackets the name and uses N'U', which limits it to user tables,
            // while the CREATE keeps its original text.
            var changed = Rerunnable("SET ANSI_NULLS ON\r\nGO\r\nCREATE TABLE dbo.Customer (Id INT NOT NULL)", true, out var text);

            Assert.True(changed);
            Assert.Equal("SET ANSI_NULLS ON\r\nGO\r\nIF OBJECT_ID(N'[dbo].[Customer]', N'U') IS NULL\r\nCREATE TABLE dbo.Customer (Id INT NOT NULL)", text);
        }

        /// <summary>
        /// CREATE PROCEDURE must start its own batch, so it can't sit under IF. With true, a stub
        /// is created through EXEC when missing and the script becomes an ALTER; with false, any
        /// existing procedure is dropped and the CREATE runs as written.
        /// </summary>
        [Theory]
        [InlineData(true, "IF OBJECT_ID(N'[dbo].[GetCustomers]') IS NULL\r\n    EXEC(N'CREATE PROCEDURE [dbo].[GetCustomers] AS RETURN 0');\r\nGO\r\nALTER PROCEDURE dbo.GetCustomers AS SELECT 1")]
        [InlineData(false, "IF OBJECT_ID(N'[dbo].[GetCustomers]') IS NOT NULL\r\n    DROP PROCEDURE [dbo].[GetCustomers];\r\nGO\r\nCREATE PROCEDURE dbo.GetCustomers AS SELECT 1")]
        public void MakeScriptRerunnable_CreatesAStubAndAlters_OrDropsAndCreates_AProcedure(bool createIfNotExists, string expected)
        {
            var changed = Rerunnable("CREATE PROCEDURE dbo.GetCustomers AS SELECT 1", createIfNotExists, out var text);

            Assert.True(changed);
            Assert.Equal(expected, text);
        }

        [Fact]
        public void MakeScriptRerunnable_LeavesAScriptWithoutACreate_AndRefusesAUseStatement()
        {
            // With no CREATE there is nothing to guard, so the call returns false and the text
            // round-trips unchanged.
            Assert.False(Rerunnable("ALTER PROCEDURE dbo.GetCustomers AS SELECT 1", true, out var text));
            Assert.Equal("ALTER PROCEDURE dbo.GetCustomers AS SELECT 1", text);

            // USE would switch the target database partway through, so it is refused, and the
            // message names the database.
            var ex = Assert.Throws<VersioningEngineException>(() => Rerunnable("USE [Other]\r\nGO\r\nCREATE TABLE dbo.T (Id INT)", true, out _));
            Assert.Contains("[Other]", ex.Message);
        }

        [Fact]
        public void DataScript_CleanerDropsTransactionsSetOptionsAndUse_FormatterAddsTheBaselineCondition()
        {
            // Shaped like a generated data script, with SET options, USE and a transaction wrapped
            // around the rows.
            const string generated = "SET NUMERIC_ROUNDABORT OFF\r\nGO\r\n"
                + "SET ANSI_PADDING, ANSI_WARNINGS, CONCAT_NULL_YIELDS_NULL, ARITHABORT, QUOTED_IDENTIFIER, ANSI_NULLS ON\r\nGO\r\n"
                + "USE [Sales]\r\nGO\r\nSET XACT_ABORT ON\r\nGO\r\nSET TRANSACTION ISOLATION LEVEL SERIALIZABLE\r\nGO\r\nBEGIN TRANSACTION\r\n"
                + "PRINT(N'Add rows to [dbo].[Colour]')\r\nINSERT INTO [dbo].[Colour] ([Id], [Name]) VALUES (1, N'Red')\r\nCOMMIT TRANSACTION\r\nGO\r\n";

            var cleaned = new StringWriter();
            _container.Resolve<ICompareDataScriptCleaner>().CleanupSql(() => new StringReader(generated), () => cleaned, SqlDsp.Sql140);

            // The trailing space in "USE " limits that check to the statement rather than any word
            // starting with those letters.
            foreach (var removed in new[] { "TRANSACTION", "NUMERIC_ROUNDABORT", "ANSI_PADDING", "XACT_ABORT", "USE " })
                Assert.DoesNotContain(removed, cleaned.ToString());
            // The PRINT and INSERT have to survive, in that order, straight after a batch
            // separator.
            Assert.Matches(@"GO\s+PRINT\(N'Add rows to \[dbo\]\.\[Colour\]'\)\s+INSERT INTO \[dbo\]\.\[Colour\]", cleaned.ToString());

            // A baseline change for dbo.Colour makes the formatter run its inserts only while the
            // table is empty; see the IF NOT EXISTS below.
            var baseline = new PendingSchemaChange { ObjectOwner = "dbo", ObjectName = "Colour" };
            var formatted = new StringWriter();
            _container.Resolve<ICompareDataScriptFormatter>().ReformatSql(() => new StringReader(cleaned.ToString()), () => formatted, SqlDsp.Sql140,
                new[] { baseline }, "-- prefix\r\n", "\r\nGO");

            // Runs of whitespace collapse to one space so the pattern doesn't depend on the
            // formatter's line breaks or indentation.
            var text = Regex.Replace(formatted.ToString(), @"\s+", " ");
            Assert.StartsWith("-- prefix", text);
            Assert.Matches(@"IF NOT EXISTS \(SELECT 1 FROM \[dbo\]\.\[Colour\]\) BEGIN PRINT \(N'Add rows to \[dbo\]\.\[Colour\]'\); INSERT INTO \[dbo\]\.\[Colour\] .* END", text);
        }

        [Fact]
        public void SqlCmdExecutor_ResolvesSetvarAndIncludes_ThenFailsToConnect()
        {
            // $(Greeting) comes from the outer :setvar. $(DatabaseName) is never set by the
            // script, so the executor has to supply it; otherwise this run would stop with the
            // undefined-variable error instead of failing to connect.
            File.WriteAllText(Path.Combine(_folder, "Include.sql"), "PRINT '$(Greeting) $(DatabaseName)'\r\nGO 2");
            var connection = _container.Resolve<IDatabaseConnectionInfoFactory>().GetConnectionProperties(UnreachableServer, "Sales");
            var executor = _container.Resolve<ISqlCmdExecutor>();
            var logging = _container.Resolve<ISqlCmdLoggingStrategy>();

            // Failing at connect rather than while parsing shows that the setvar, the :r include
            // and the include's variables all resolved first.
            var ex = Assert.Throws<DeploymentException>(() => executor.ExecuteSqlCmdScript(connection, _folder,
                ":setvar Greeting \"hello there\"\r\n:on error exit\r\n:r Include.sql\r\nSELECT 1\r\nGO", CancellationToken.None, logging));
            Assert.StartsWith("Could not connect to server 127.0.0.1,1", ex.Message);
            Assert.NotEmpty(ex.Errors);

            // The server is still unreachable, yet the error is about the variable, so scripts are
            // resolved before any connection is tried.
            ex = Assert.Throws<DeploymentException>(() => executor.ExecuteSqlCmdScript(connection, _folder, "PRINT '$(Greeting)'", CancellationToken.None, logging));
            Assert.Equal("'Greeting' scripting variable not defined.", ex.Message);
            // :r paths resolve against the folder passed as the second argument.
            ex = Assert.Throws<DeploymentException>(() => executor.ExecuteSqlCmdScript(connection, _folder, ":r Missing.sql", CancellationToken.None, logging));
            Assert.Contains("Missing.sql named by :r was not found", ex.Message);
        }

        [Fact]
        public void DependencyRules_ReportASchemaBoundViewOverATable_AndNotAPlainView()
        {
            // Only CustomerNames uses SCHEMABINDING, so it is the only view bound to the table.
            WriteScript("Tables/dbo.Customer.sql", "CREATE TABLE dbo.Customer (Id INT NOT NULL PRIMARY KEY, Name NVARCHAR(50))");
            WriteScript("Views/dbo.CustomerNames.sql", "CREATE VIEW dbo.CustomerNames WITH SCHEMABINDING AS SELECT Name FROM dbo.Customer");
            WriteScript("Views/dbo.AllCustomers.sql", "CREATE VIEW dbo.AllCustomers AS SELECT Id FROM dbo.Customer");
            var database = RegisterFolder(_folder);

            var violations = DatabaseRuleValidator.FindRuleViolations(database, DatabaseRuleProvider.CreateCombinedRule(database)).ToList();

            var violation = Assert.Single(violations);
            Assert.Equal("[dbo].[CustomerNames] depends on [dbo].[Customer] (Schema bound objects depend on each other)", violation.ToString());
            var map = database.GetObjectMap().ToDictionary(p => p.Value.Name, p => p.Value);
            // Customer is the target of the schema-bound dependency, so its difference counts as
            // bound. AllCustomers takes part in no violation.
            Assert.True(DifferenceRuleValidator.IsBoundToDependentObjects(new DatabaseDifference(map["Customer"], null, DatabaseDifferenceType.InConnection), violations));
            Assert.False(DifferenceRuleValidator.IsBoundToDependentObjects(new DatabaseDifference(map["AllCustomers"], null, DatabaseDifferenceType.InConnection), violations));
        }

        [Fact]
        public void PendingSchemaChanges_TakeActionAndSelectionFromTheDifferences_AndSortByType()
        {
            // Audit is excluded by type and name. It still shows up below as a Table change, but
            // it is not initially selected.
            var settings = new DatabaseProjectSettings { ExcludeObjectsFromSync = { "Table=[dbo].[Audit]" } };
            var (differences, comparison) = CompareFolders(settings);
            // An entry reads "Type=pattern", and the pattern is matched against the bracketed
            // schema-qualified name.
            var regexes = ExcludedDatabaseObjectRegexProvider.GetRegexObjectListFromStringList(new List<string> { "View=^\\[dbo\\]\\.\\[Temp" });

            // GetAll is identical in both folders and produces no change. The other five objects
            // each produce one.
            var changes = PendingSchemaChangesGenerator.PopulatePendingChangesWithNonEqualDifferences(differences, ComparisonOptions.Default, comparison, settings, regexes).ToList();
            // Sorting groups by object type with tables first. The order within a type is not
            // asserted.
            PendingChangesSelectionHelpers.SortPendingChanges(changes);

            Assert.Equal(new[] { "Table", "Table", "View", "View", "View" }, changes.Select(c => c.ObjectType));
            var byName = changes.ToDictionary(c => c.ObjectName);
            Assert.Equal(ChangeAction.ModifyInProject, byName["Customer"].Action);
            // The sandbox lacks the project's Name column, so aligning the project drops it and
            // the change is flagged as possible data loss.
            Assert.True(byName["Customer"].MayCauseDataLoss);
            Assert.Equal("\u2022 Altering [dbo].[Customer]", byName["Customer"].Summary);
            // OldView exists only in the project folder, so it is removed from the project.
            Assert.Equal("Delete from Project", byName["OldView"].ActionText);
            Assert.Equal(ChangeAction.AddToProject, byName["NewView"].Action);
            // Audit, excluded by settings, and TempView, excluded by regex, are both listed but
            // start unselected.
            Assert.Equal(new[] { "Customer", "NewView", "OldView" }, changes.Where(c => c.InitiallySelected).Select(c => c.ObjectName).OrderBy(n => n));
            Assert.True(byName["TempView"].IsExcludedByRegex);
            Assert.DoesNotContain("GetAll", byName.Keys);
            // Building pending changes selects no differences; only the call below does.
            Assert.All(differences, d => Assert.False(d.Selected));

            DifferencesSelectionHelpers.SelectDifferencesFromPendingChanges(changes.Where(c => c.Selected), differences);
            Assert.Equal(new[] { "[dbo].[Customer]", "[dbo].[NewView]", "[dbo].[OldView]" }, differences.Where(d => d.Selected).Select(d => d.Name).OrderBy(n => n));
        }

        [Fact]
        public void PendingSchemaChange_UnderDeployChangesControl_SelectsOnlyDeletesUnlessForced()
        {
            // Only views are under deploy-changes control here, so the Customer table is not.
            var settings = new DatabaseProjectSettings { DeployChangesForProgrammableObjects = true, DeployChangesImportObjectTypes = { DatabaseObjectType.View } };
            var (differences, comparison) = CompareFolders(settings);
            var changes = PendingSchemaChangesGenerator.PopulatePendingChangesWithNonEqualDifferences(differences, ComparisonOptions.Default, comparison, settings, new List<DatabaseObjectRegexItem>());
            var newView = (PendingSchemaChange)changes.Single(c => c.ObjectName == "NewView");
            var oldView = (PendingSchemaChange)changes.Single(c => c.ObjectName == "OldView");

            // Under that control, selecting a new view marks only the pending change, while
            // selecting a deleted view also selects its sync object. ForceSelect overrides this.
            newView.Select(true);
            oldView.Select(true);
            Assert.True(newView.Selected);
            Assert.False(newView.SyncObject.Selected);
            Assert.True(oldView.SyncObject.Selected);

            newView.ForceSelect(true);
            Assert.True(newView.SyncObject.Selected);
            Assert.False(((PendingSchemaChange)changes.Single(c => c.ObjectName == "Customer")).IsObjectUnderDeployChangesControl);
        }

        [Fact]
        public void MigrationLogStateRetriever_HasStateChanged_ComparesTheLogWithASavedState()
        {
            var first = new MigrationLog(Guid.NewGuid(), "0xAA", "0001_First.sql", new DateTime(2024, 1, 2, 3, 4, 5), 1, 1);
            var second = new MigrationLog(Guid.NewGuid(), "0xBB", "0002_Second.sql", new DateTime(2024, 1, 3, 3, 4, 5), 1, 2);
            // This matches second in id, name, time and sequence, with only the checksum changed,
            // as if the script had been edited after it was applied.
            var edited = new MigrationLog(second.MigrationID, "0xCC", "0002_Second.sql", second.CompletedAt, 1, 2);
            var retriever = _container.Resolve<IMigrationLogStateRetriever>();
            const string connectionString = "Data Source=127.0.0.1;Initial Catalog=Sales;Integrated Security=true";
            // The fake returns this list whatever the connection, so swapping the list stands in
            // for a database whose log changed.
            _migrationLogHelpers.Applied = new List<MigrationLog> { first, second };
            var saved = retriever.GetState(connectionString, "dbo");

            Assert.True(retriever.HasStateChanged(connectionString, "dbo", saved).Equal);

            _migrationLogHelpers.Applied = new List<MigrationLog> { first, edited };
            var result = retriever.HasStateChanged(connectionString, "dbo", saved);
            Assert.False(result.Equal);
            // After the edit, the current entry with 0xCC is reported as Missing and the saved
            // entry with 0xBB as Additional, one each.
            Assert.Contains("Checksum: 0xCC", Assert.Single(result.Missing));
            Assert.Contains("Checksum: 0xBB", Assert.Single(result.Additional));
            // The retriever passes the catalog from its connection string through to the helpers.
            Assert.Equal("Sales", _migrationLogHelpers.LastDatabase);
        }

        [Fact]
        public void ConnectionStringParser_ReadsServerAndDatabase_AndTheFactoryDropsTheCatalog()
        {
            var parser = _container.Resolve<IConnectionStringParser>();

            // The server keeps its tcp: prefix and port exactly as written.
            var properties = parser.ParseConnectionString("Server=tcp:127.0.0.1,1433;Database=Sales;User ID=u;Password=p");
            Assert.Equal("tcp:127.0.0.1,1433", properties.DatabaseServer);
            Assert.Equal("Sales", properties.DatabaseName);
            var localDb = parser.ParseConnectionString(@"Data Source=(localdb)\MSSQLLocalDB;Initial Catalog=Dev");
            var checker = _container.Resolve<ILocalDbChecker>();
            Assert.True(checker.IsLocalInstance(localDb.DatabaseServer) && checker.IsSqlLocalDb(localDb.DatabaseServer));
            Assert.False(checker.IsLocalInstance(properties.DatabaseServer));
            // ".", "(local)", localhost and the machine name all count as local but not as
            // LocalDB. A tcp: prefix and a port don't change that.
            Assert.All(new[] { ".", @"(local)\SQLEXPRESS", "tcp:localhost,1433", Environment.MachineName + @"\Dev" },
                server => Assert.True(checker.IsLocalInstance(server) && !checker.IsSqlLocalDb(server)));
            Assert.Throws<ArgumentException>(() => parser.ParseConnectionString("not a connection string"));

            // The second argument replaces the catalog in the string, so "Other" becomes "Sales".
            var info = _container.Resolve<IDatabaseConnectionInfoFactory>().GetConnectionProperties("Server=127.0.0.1;Database=Other", "Sales");
            Assert.Equal("Sales", parser.ParseConnectionString(info.ConnectionString).DatabaseName);
            // The catalog-free form parses to an empty database name, not null.
            Assert.Equal("", parser.ParseConnectionString(info.ConnectionStringNoInitCatalog).DatabaseName);
        }

        [Fact]
        public void SqlDsp_EachSettingReadsBackFromTheProjectText_WithTheLegacyAzureName()
        {
            // Every enum value must round-trip through its provider name.
            foreach (SqlDsp dsp in Enum.GetValues(typeof(SqlDsp)))
                Assert.Equal(dsp, SqlDspProvider.GetSqlDspFromSchemaProviderName(SqlDspProvider.GetSchemaProviderNameFromSqlDsp(dsp)));

            // SqlAzure is written with the V12 name, but the older name still reads back as
            // SqlAzure, so reading is many-to-one.
            Assert.Equal("Microsoft.Data.Tools.Schema.Sql.SqlAzureV12DatabaseSchemaProvider", SqlDspProvider.GetSchemaProviderNameFromSqlDsp(SqlDsp.SqlAzure));
            Assert.Equal(SqlDsp.SqlAzure, SqlDspProvider.GetSqlDspFromSchemaProviderName("Microsoft.Data.Tools.Schema.Sql.SqlAzureDatabaseSchemaProvider"));
            // Provider names with no SqlDsp value throw rather than mapping to a nearby one.
            Assert.Throws<SqlDspUnsupportedException>(() => SqlDspProvider.GetSqlDspFromSchemaProviderName("Microsoft.Data.Tools.Schema.Sql.Sql90DatabaseSchemaProvider"));
        }

        /// <summary>
        /// The script is always written back, so text holds the output even when nothing changed.
        /// </summary>
        private bool Rerunnable(string script, bool createIfNotExists, out string text)
        {
            var changed = _container.Resolve<IRerunnableTransactSqlScriptParser>().MakeScriptRerunnable(new StringReader(script), SqlDsp.Sql140, createIfNotExists, out var changedScript);
            text = _container.Resolve<ITransactSqlWriter>().WriteFragmentToString(changedScript);
            return changed;
        }

        /// <summary>
        /// A sandbox folder against a project folder: Customer loses a column, NewView, TempView and
        /// Audit are new, OldView is gone, GetAll is the same.
        /// </summary>
        private (IDatabaseDifferences, IComparison) CompareFolders(DatabaseProjectSettings settings)
        {
            WriteScript("sandbox/Tables/dbo.Customer.sql", "CREATE TABLE dbo.Customer (Id INT NOT NULL PRIMARY KEY)");
            WriteScript("sandbox/Tables/dbo.Audit.sql", "CREATE TABLE dbo.Audit (Id INT NOT NULL)");
            WriteScript("sandbox/Views/dbo.NewView.sql", "CREATE VIEW dbo.NewView AS SELECT Id FROM dbo.Customer");
            WriteScript("sandbox/Views/dbo.TempView.sql", "CREATE VIEW dbo.TempView AS SELECT 1 AS One");
            WriteScript("sandbox/Stored Procedures/dbo.GetAll.sql", "CREATE PROCEDURE dbo.GetAll AS SELECT 1");
            WriteScript("project/Tables/dbo.Customer.sql", "CREATE TABLE dbo.Customer (Id INT NOT NULL PRIMARY KEY, Name NVARCHAR(50))");
            WriteScript("project/Views/dbo.OldView.sql", "CREATE VIEW dbo.OldView AS SELECT Id FROM dbo.Customer");
            WriteScript("project/Stored Procedures/dbo.GetAll.sql", "CREATE PROCEDURE dbo.GetAll AS SELECT 1");
            // The sandbox is compared against the project, so objects only in the sandbox are
            // additions and objects only in the project are deletions.
            var differences = RegisterFolder(Path.Combine(_folder, "sandbox")).CompareWith(RegisterFolder(Path.Combine(_folder, "project")), ComparisonOptions.Default, settings);
            var comparison = ComparisonFactory.CreateComparison();
            // The generator takes both the differences and this comparison, so the comparison is
            // built from the same differences.
            comparison.BuildFromDifferences(differences, ComparisonOptions.Default, false, ComparisonFactory.CreateScriptDatabaseInformation());
            return (differences, comparison);
        }

        private IDatabase RegisterFolder(string folder)
        {
            var database = ComparisonFactory.CreateDatabase();
            database.Register(folder, ComparisonFactory.CreateScriptDatabaseInformation(), ComparisonOptions.Default);
            return database;
        }

        private void WriteScript(string relativePath, string text)
        {
            var path = Path.Combine(_folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Hands back a set migration log in place of reading one from a database.
        /// </summary>
        private sealed class FakeMigrationLogHelpers : IMigrationLogHelpers
        {
            /// <summary>
            /// A public field lets a test swap the log between calls.
            /// </summary>
            public List<MigrationLog> Applied = new List<MigrationLog>();

            public string LastDatabase;

            public IEnumerable<MigrationLog> GetAppliedMigrations(DatabaseConnectionInfo connProperties, string migrationLogSchemaName)
            {
                // Records the catalog so a test can check which database the retriever asked for.
                LastDatabase = ParseDatabase(connProperties.ConnectionString);
                return Applied;
            }

            private static string ParseDatabase(string connectionString) => new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString).InitialCatalog;

            /// <summary>
            /// Members the tests never reach throw, so an unexpected call fails loudly instead of
            /// returning empty data.
            /// </summary>
            public MigrationLog GetAppliedDeployOnceMigration(DeployOnceMigration deployOnceMigration, DatabaseConnectionInfo targetConn, DatabaseProjectSettings databaseProjectSettings) => throw new NotSupportedException();

            public MigrationLog GetAppliedDeployChangesMigration(DeployChangesMigration deployChangesMigration, DatabaseConnectionInfo targetConn, DatabaseProjectSettings databaseProjectSettings) => throw new NotSupportedException();

            public IList<DeployOnceMigration> GetAppliedDeployOnceMigrations(IEnumerable<DeployOnceMigration> deployOnceMigrations, IEnumerable<MigrationLog> appliedDbMigrations) => throw new NotSupportedException();

            public IList<DeployChangesMigration> GetAppliedDeployChangesMigrations(IEnumerable<DeployChangesMigration> deployChangesMigrations, IEnumerable<MigrationLog> appliedDbMigrations) => throw new NotSupportedException();

            public bool WasMigrationImported(MigrationLog appliedMigr) => throw new NotSupportedException();

            public bool WasMigrationDeployed(MigrationLog appliedMigr) => throw new NotSupportedException();

            public IDictionary<Guid, string> GetMigrationVersions(IDatabaseProject databaseProject, DatabaseConnectionInfo targetConn) => throw new NotSupportedException();

            public IList<DeployOnceMigration> GetModifiedDeployOnceMigrations(IDatabaseProject databaseProject, DatabaseConnectionInfo targetConn) => throw new NotSupportedException();
        }
    }
}
