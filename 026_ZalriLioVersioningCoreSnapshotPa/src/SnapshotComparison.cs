/*
 * Builds schema difference reports from snapshot packages. The stored target snapshot comes from
 * the target database through IPackageStreamReader, and the project snapshot comes from a package
 * file. ISnapshotPackage.Retrieve unpacks each package before its contents are loaded into an
 * IDatabase and compared. Either method returns null when a package it needs can't be read.
 */
using System.IO;
using ZalriLio.Versioning.Core.Connections;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.SnapshotPackaging
{
    public class SnapshotComparison : ISnapshotComparison
    {
        private readonly IPackageStreamReader _packageStreamReader;
        private readonly ISnapshotPackage _snapshotPackage;

        public SnapshotComparison(ISnapshotPackage snapshotPackage, IPackageStreamReader packageStreamReader)
        {
            _snapshotPackage = snapshotPackage;
            _packageStreamReader = packageStreamReader;
        }


        public IDatabaseDifferences SnapshotPackageToStoredTargetSnapshot(IDatabase shadowSnapshot, IDatabase targetDatabaseSnapshot, FileInfo projectSnapshotPackageFile, DatabaseConnectionInfo targetConnection, DatabaseProjectSettings settings, IComparisonOptions comparisonOptions)
        {
            byte[] storedTargetSnapshot;
            byte[] sourceSnapshot;

            // The non-short-circuiting & calls both readers even if the first fails, which keeps
            // both out variables definitely assigned for the code below.
            var successfulRead =
                _packageStreamReader.TryRetrieveStoredSnapshotPackage(targetConnection, settings, out storedTargetSnapshot) &
                _packageStreamReader.TryReadSnapshotFile(projectSnapshotPackageFile.FullName, out sourceSnapshot);

            if (!successfulRead)
            {
                return null;
            }

            // The byte-backed package streams are disposed after the inner entry streams that
            // Retrieve returns from them.
            using (MemoryStream storedTargetStream = new MemoryStream(storedTargetSnapshot))
            using (MemoryStream sourceStream = new MemoryStream(sourceSnapshot)) 
            using (Stream targetSnapshotStream = _snapshotPackage.Retrieve(storedTargetStream))
            using (Stream shadowStream = _snapshotPackage.Retrieve(sourceStream))
            {
                targetDatabaseSnapshot.LoadFromStream(targetSnapshotStream);
                shadowSnapshot.LoadFromStream(shadowStream);
                // The shadow snapshot is the source side of the comparison and the stored target
                // snapshot is the target side.
                return shadowSnapshot.CompareWith(targetDatabaseSnapshot, comparisonOptions, settings);
            }
        }

        public IDatabaseDifferences StoredTargetSnapshotToTargetDatabase(IDatabase storedTargetSnapshot, IDatabase currentTargetSnapshot, DatabaseConnectionInfo targetConnection, DatabaseProjectSettings settings, IComparisonOptions comparisonOptions)
        {
            ILiveConnectionInstructions newInstructions =
                ConnectionPropertiesFactory.CreateLiveConnectionInstructions(targetConnection.ConnectionString, null);

            // The live target is registered for comparison before the stored snapshot is read, so
            // this setup still happens when the method then returns null.
            currentTargetSnapshot.RegisterForSchemaComparison(newInstructions, comparisonOptions);

            byte[] storedTargetSnapshotBytes;

            if (!_packageStreamReader.TryRetrieveStoredSnapshotPackage(targetConnection, settings, out storedTargetSnapshotBytes))
            {
                return null;
            }

            using (MemoryStream storedTargetStream = new MemoryStream(storedTargetSnapshotBytes))
            using (Stream stream = _snapshotPackage.Retrieve(storedTargetStream))
            {
                storedTargetSnapshot.LoadFromStream(stream);
                return storedTargetSnapshot.CompareWith(currentTargetSnapshot, comparisonOptions, settings);
            }
        }
    }
}
