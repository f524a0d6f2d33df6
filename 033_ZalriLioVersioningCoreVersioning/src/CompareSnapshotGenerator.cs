/*
 * Writes a schema snapshot of a project's shadow database to a file and returns that file. It
 * connects with the shadow database's connection string and registers it for schema comparison
 * using the options from CompareOptionsProvider.ConfigureSqlCompareSdk. It then saves the result
 * to disk and disposes the engine's database object.
 */
using System.IO;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectSqlCompare
{
    public class CompareSnapshotGenerator : ICompareSnapshotGenerator
    {
        public FileInfo GenerateSnapshotFromDatabase(IDatabaseProject databaseProject, string outputPath = null)
        {
            var shadowConnectionInfo = databaseProject.ShadowDatabaseProperties;
            // With no outputPath, Path.GetTempFileName creates a new empty temporary file, and
            // SaveToDisk then writes into it.
            var diskFile = new FileInfo(outputPath ?? Path.GetTempFileName());
            using (IDatabase database = ReadyRoll.Comparison.Facade.ComparisonFactory.CreateDatabase())
            {
                var databaseConnectionInstructions = ReadyRoll.Comparison.Facade.ConnectionPropertiesFactory.CreateLiveConnectionInstructions(shadowConnectionInfo.ConnectionString);
                var comparisonOptions = CompareOptionsProvider.ConfigureSqlCompareSdk(databaseProject.Settings, databaseProject.SqlDsp);
                database.RegisterForSchemaComparison(databaseConnectionInstructions, comparisonOptions);
                database.SaveToDisk(diskFile.FullName);

                return diskFile;
            }
        }
    }
}
