/*
 * Each test instance opens one runspace with the module manifest imported and runs cmdlets through
 * Run. Run binds a new PowerShell object to that runspace for every call and returns the output
 * together with the non-terminating error stream. Terminating errors come out as RuntimeException.
 * Files that the cmdlets read or write live in a per-instance temp folder, created in the
 * constructor and deleted in Dispose. xUnit creates a new instance for each test, so every test
 * gets its own folder and runspace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Xunit;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace Backend.Tests
{
    /// <summary>
    /// The DLM Automation module (part 001) as a user runs it: PowerShell hosted in-process imports
    /// the built manifest, and each job runs through its cmdlets. The tool programs and the
    /// manifest sit beside the tests, as in the module's folder.
    /// </summary>
    public class PowerShellModuleTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives the Guid without hyphens, and the Guid keeps each instance's folder
        /// apart from every other.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "PowerShellModuleTests-" + Guid.NewGuid().ToString("N"));
        private readonly Runspace m_Runspace;

        public PowerShellModuleTests()
        {
            Directory.CreateDirectory(m_Folder);
            var session = InitialSessionState.CreateDefault2();
            // The module is imported into the session state, so it loads when the runspace opens
            // and every command run later can find its cmdlets. The manifest is expected next to
            // the test binaries.
            session.ImportPSModule(Path.Combine(AppContext.BaseDirectory, "DlmAutomation.psd1"));
            m_Runspace = RunspaceFactory.CreateRunspace(session);
            // The runspace has to be open before Run attaches PowerShell objects to it.
            m_Runspace.Open();
        }

        public void Dispose()
        {
            m_Runspace.Dispose();
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void ManifestExportsEveryCmdletOfTheModule()
        {
            // Reflection collects every type in the module assembly that carries a CmdletAttribute
            // and forms its Verb-Noun name. Types without the attribute give null and are dropped.
            // SingleOrDefault would throw for a type carrying the attribute twice.
            var cmdlets = typeof(ZalriLio.DLMAutomation.PowerShell.Nouns).Assembly.GetTypes()
                .Select(t => t.GetCustomAttributes(typeof(CmdletAttribute), false).Cast<CmdletAttribute>().SingleOrDefault())
                .Where(a => a != null).Select(a => a.VerbName + "-" + a.NounName).OrderBy(n => n);

            // Each Get-Command result wraps a CommandInfo. Both lists are sorted, so Assert.Equal
            // compares them item by item in the same order.
            var exported = Run("Get-Command", ("Module", "DlmAutomation")).Select(c => ((CommandInfo)c.BaseObject).Name).OrderBy(n => n);

            Assert.Equal(cmdlets, exported);
            // The fixed count also catches a cmdlet that is missing from both the assembly and the
            // manifest, which the comparison above would not notice.
            Assert.Equal(25, exported.Count());
        }

        [Fact]
        public void ConnectionIsMadeAndWrittenOut()
        {
            var connection = Assert.IsType<DatabaseConnection>(Run("New-DlmDatabaseConnection",
                ("ServerInstance", "127.0.0.1"), ("Database", "Sales"), ("Username", "sa"), ("Password", "pw")).Single().BaseObject);

            // The credential's user name comes from the Username parameter.
            Assert.Equal(("127.0.0.1", "Sales", "sa"), (connection.ServerInstance, connection.Database, connection.SQLServerCredential.UserName));
            // The connection string's normal value is masked, so the password is checked through
            // UnmaskedValue.
            Assert.Contains("Password=pw", connection.ConnectionString.UnmaskedValue);
        }

        [Fact]
        public void TestConnectionOnServerWithoutSqlServerGivesItsNonTerminatingConnectionError()
        {
            // The whole PSObject is kept, not only its BaseObject, so it can be passed back as
            // InputObject just as a pipeline would pass it.
            var connection = Run("New-DlmDatabaseConnection", ("ServerInstance", "127.0.0.1"), ("Database", "Sales"), ("Username", "sa"), ("Password", "pw")).Single();

            // A failed connection is not expected to throw here. The cmdlet passes its input
            // through to the output and reports the failure on the error stream, which Run returns
            // in errors.
            var written = Run("Test-DlmDatabaseConnection", out var errors, ("InputObject", connection));

            Assert.Same(connection.BaseObject, written.Single().BaseObject);
            var error = errors.Single();
            Assert.Equal(ErrorCategory.ResourceUnavailable, error.CategoryInfo.Category);
            // A FullyQualifiedErrorId has the form "id,command", so the check matches the id
            // followed by its comma.
            Assert.StartsWith("DbConnectionSqlException,", error.FullyQualifiedErrorId);
            Assert.StartsWith("Couldn't connect to the database specified by the InputObject parameter", error.Exception.Message);
        }

        [Fact]
        public void ManualValidationOfScriptsFolderHoldsItsScripts()
        {
            var folder = WriteScriptsFolder("source", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL)"));

            var validated = Assert.IsType<ScriptsFolder>(Run("New-DlmManualDatabaseSchemaValidation", ("InputObject", folder)).Single().BaseObject);

            // The Files keys are the relative paths exactly as they were written, forward slashes
            // included.
            Assert.Equal(new[] { "Tables/dbo.Country.sql" }, validated.Files.Keys);
        }

        [Fact]
        public void PackageIsExportedImportedAndPublishedToTheFeedAndTheDashboard()
        {
            var folder = WriteScriptsFolder("source", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL)"),
                ("Stored Procedures/dbo.GetCountry.sql", "CREATE PROCEDURE [dbo].[GetCountry] AS SELECT [Id] FROM [dbo].[Country]"));
            var validated = Run("New-DlmManualDatabaseSchemaValidation", ("InputObject", folder)).Single();
            // The package's id and version later appear in the exported file names and in the
            // dashboard declaration.
            var package = Run("New-DlmDatabasePackage", ("InputObject", validated), ("PackageId", "Sales"), ("PackageVersion", "1.2.0")).Single();

            // A NuGet export is expected to be named Id.Version.nupkg and a Zip export Id.zip.
            // Each format goes to its own folder.
            foreach (var (format, file) in new[] { ("NuGet", "Sales.1.2.0.nupkg"), ("Zip", "Sales.zip") })
            {
                var exported = Path.Combine(m_Folder, format);
                Run("Export-DlmDatabasePackage", ("InputObject", package), ("Path", exported), ("OutputFormat", format));
                var imported = Assert.IsType<DatabasePackage>(Run("Import-DlmDatabasePackage", ("Path", Path.Combine(exported, file))).Single().BaseObject);
                Assert.Equal(("Sales", "1.2.0"), (imported.Id, imported.Version));
                // The test does not rely on the order of the imported files, so it sorts them
                // before comparing.
                Assert.Equal(new[] { "Stored Procedures/dbo.GetCountry.sql", "Tables/dbo.Country.sql" }, imported.ScriptsFolder.Files.Keys.OrderBy(k => k));
            }

            var feedFolder = Path.Combine(m_Folder, "feed");
            using (var feed = new NuGetFeed.Feed(feedFolder, "secret"))
            {
                Run("Publish-DlmDatabasePackage", ("InputObject", package), ("NuGetFeedUrl", feed.Url), ("NuGetApiKey", "secret"));
            }
            // The feed is disposed before the check, and the published package is expected to
            // remain in the folder the feed serves.
            Assert.True(File.Exists(Path.Combine(feedFolder, "Sales.1.2.0.nupkg")));

            var dashboardFolder = Path.Combine(m_Folder, "dashboard");
            using (var dashboard = new DlmDashboard.Dashboard(dashboardFolder))
            {
                Run("Publish-DlmDatabasePackage", ("InputObject", package), ("DlmDashboardUrl", dashboard.Url));
            }
            // The dashboard is expected to leave exactly one .txt file. Assert.Contains on its
            // lines checks whole key=value lines, not substrings.
            var declaration = File.ReadAllLines(Directory.GetFiles(dashboardFolder, "*.txt").Single());
            Assert.Contains("clientApplicationName=DLM Automation", declaration);
            Assert.Contains("packageId=Sales", declaration);
            Assert.Contains("packageVersion=1.2.0", declaration);
        }

        [Fact]
        public void ReleaseBetweenScriptsFoldersAbortsOnItsHighWarningByDefaultAndIsExportedAndImported()
        {
            var source = WriteScriptsFolder("source", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL, [Name] nvarchar(50) NULL)"));
            var target = WriteScriptsFolder("target", ("Tables/dbo.Country.sql", "CREATE TABLE [dbo].[Country] ([Id] int NOT NULL)"),
                ("Tables/dbo.OldAudit.sql", "CREATE TABLE [dbo].[OldAudit] ([Id] int NOT NULL)"));

            // The source adds a Name column, and the target has an extra OldAudit table. With no
            // AbortOnWarningLevel given, the cmdlet throws with the AbortOnWarnings error id
            // instead of returning a release.
            var aborted = Assert.ThrowsAny<RuntimeException>(() => Run("New-DlmDatabaseRelease", ("Source", source), ("Target", target)));
            Assert.StartsWith("AbortOnWarnings,", aborted.ErrorRecord.FullyQualifiedErrorId);

            // Setting AbortOnWarningLevel to None lets the same comparison produce a release.
            var release = Assert.IsType<DatabaseRelease>(Run("New-DlmDatabaseRelease", ("Source", source), ("Target", target), ("AbortOnWarningLevel", "None")).Single().BaseObject);
            // The update script is expected to drop Country as well as OldAudit, the table that
            // exists only in the target.
            Assert.Contains("DROP TABLE [dbo].[Country]", release.UpdateSql);
            Assert.Contains("DROP TABLE [dbo].[OldAudit]", release.UpdateSql);
            // With IgnoreAdditional, the target-only OldAudit table is left out of the script,
            // while the change to Country remains.
            var ignoringAdditional = Assert.IsType<DatabaseRelease>(Run("New-DlmDatabaseRelease", ("Source", source), ("Target", target), ("AbortOnWarningLevel", "None"), ("IgnoreAdditional", true)).Single().BaseObject);
            Assert.Contains("DROP TABLE [dbo].[Country]", ignoringAdditional.UpdateSql);
            Assert.DoesNotContain("[OldAudit]", ignoringAdditional.UpdateSql);

            var exported = Path.Combine(m_Folder, "release");
            // The release is exported to a folder and imported from that same path, and the round
            // trip has to keep UpdateSql unchanged.
            Run("Export-DlmDatabaseRelease", ("InputObject", release), ("Path", exported));
            var imported = Assert.IsType<DatabaseRelease>(Run("Import-DlmDatabaseRelease", ("Path", exported)).Single().BaseObject);
            Assert.Equal(release.UpdateSql, imported.UpdateSql);
        }

        [Theory]
        [InlineData("Register-DlmSerialNumber", "SerialNumberActivationError,", ErrorCategory.NotSpecified)]
        [InlineData("Import-DlmDatabaseRelease", "PathNotFound,", ErrorCategory.ObjectNotFound)]
        public void CmdletEndsInTheCodesTerminatingError(string command, string errorId, ErrorCategory category)
        {
            // The serial number is a made-up value, and the "missing" path is never created under
            // the temp folder.
            var argument = command == "Register-DlmSerialNumber" ? "ABCD-1234" : Path.Combine(m_Folder, "missing");

            // The parameter name depends on the command: Register takes InputObject and Import
            // takes Path.
            var error = Assert.ThrowsAny<RuntimeException>(() => Run(command, (command == "Register-DlmSerialNumber" ? "InputObject" : "Path", argument))).ErrorRecord;

            Assert.StartsWith(errorId, error.FullyQualifiedErrorId);
            Assert.Equal(category, error.CategoryInfo.Category);
        }

        /// <summary>
        /// This overload is for callers that ignore non-terminating errors, so it discards them.
        /// </summary>
        private ICollection<PSObject> Run(string command, params (string Name, object Value)[] parameters) => Run(command, out _, parameters);

        private ICollection<PSObject> Run(string command, out IList<ErrorRecord> errors, params (string Name, object Value)[] parameters)
        {
            using (var shell = PowerShell.Create())
            {
                // Every call shares m_Runspace, so the imported module and the session state carry
                // over between calls within a test. Only the PowerShell object is disposed after
                // each call.
                shell.Runspace = m_Runspace;
                shell.AddCommand(command);
                foreach (var (name, value) in parameters)
                    shell.AddParameter(name, value);
                // Invoke throws on a terminating error, so errors is only assigned when the
                // command completes.
                var output = shell.Invoke();
                // The error stream is copied to a list before the PowerShell object is disposed.
                errors = shell.Streams.Error.ToList();
                return output;
            }
        }

        private string WriteScriptsFolder(string name, params (string Path, string Sql)[] scripts)
        {
            var folder = Path.Combine(m_Folder, name);
            foreach (var (path, sql) in scripts)
            {
                // Each script's parent folder is created first; for example
                // "Tables/dbo.Country.sql" creates folder/Tables.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
                File.WriteAllText(Path.Combine(folder, path), sql);
            }
            // With no scripts given, the returned folder is never created.
            return folder;
        }
    }
}
