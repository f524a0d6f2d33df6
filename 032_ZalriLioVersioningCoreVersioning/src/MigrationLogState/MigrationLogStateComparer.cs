/*
 * Compares two sets of migration log rows field by field and reports which rows appear in only one
 * of them. Each input is materialised once. Set difference then runs in both directions using a
 * private comparer that matches on all six log fields. The two differences are formatted into
 * readable lines, logged at Debug level and returned with an overall equality flag. The comparison
 * works on sets, so duplicate rows and ordering play no part.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using log4net;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState
{
    internal class MigrationLogStateComparer : IMigrationLogStateComparer
    {
        /// <summary>
        /// One static logger shared by all instances, used only for Debug output of the result.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger( typeof( MigrationLogStateComparer ) );

        /// <summary>
        /// Example: actual {A, B} and expected {B, C} give Missing [A], Additional [C] and equality
        /// false.
        /// </summary>
        public MigrationLogStateComparisonResult AreEqual(IEnumerable<MigrationLog> actual, IEnumerable<MigrationLog> expected)
        {
            var migrationLogEqualityComparer = new MigrationLogEqualityComparer();
            // Materialised up front so each input is enumerated once, even though both lists are
            // then read twice by the two Except calls.
            var actualList = actual.ToList();
            var expectedList = expected.ToList();

            // Holds rows present in actual but absent from expected. Except returns distinct
            // items, so a row repeated in actual appears once here.
            var missingList = actualList.Except( expectedList, migrationLogEqualityComparer ).ToList();
            // Holds rows present in expected but absent from actual.
            var additionalList = expectedList.Except( actualList, migrationLogEqualityComparer ).ToList();

            // Equal only when both differences are empty; a row present twice on one side and once
            // on the other still counts as equal.
            var equality = !missingList.Any( ) && !additionalList.Any();

            var additonalLogs = new ReadOnlyCollection<string>( additionalList.Select( ConvertMigrationLogToString ).ToList() );
            var missingLogs = new ReadOnlyCollection<string>( missingList.Select( ConvertMigrationLogToString ).ToList() );

            var result = new MigrationLogStateComparisonResult( equality, missingLogs, additonalLogs );
            LogResult( result );
            return result;
        }

        /// <summary>
        /// Writes the counts and every differing row, so the log shows exactly which entries
        /// diverged.
        /// </summary>
        private static void LogResult(MigrationLogStateComparisonResult result)
        {
            Log.Debug( $"{result.Additional.Count} extra migration logs found." );
            foreach ( var addition in result.Additional )
            {
                Log.Debug( addition );
            }

            Log.Debug( $"{result.Missing.Count} migration logs are missing." );
            foreach ( var missing in result.Missing )
            {
                Log.Debug( missing );
            }
        }

        /// <summary>
        /// Includes every field the comparer checks, so any mismatch that is reported can be seen
        /// in the text.
        /// </summary>
        private string ConvertMigrationLogToString( MigrationLog migrationLog )
        {
            return $"Filename: {migrationLog.ScriptFilename}, Sequence Number: {migrationLog.SequenceNumber}, Migration ID: {migrationLog.MigrationID}, Deployment Time: {migrationLog.CompletedAt}, Deployment State: {migrationLog.Deployed}, Checksum: {migrationLog.ScriptChecksum}";
        }

        /// <summary>
        /// Matches two rows only when migration id, checksum, filename, completion time, deployed
        /// flag and sequence number are all equal; completion time must match exactly.
        /// </summary>
        private class MigrationLogEqualityComparer : IEqualityComparer<MigrationLog>
        {
            public bool Equals( MigrationLog x, MigrationLog y )
            {
                // Treats a null on either side as a mismatch, including when both are null.
                if ( y == null || x == null )
                {
                    return false;
                }

                return x.MigrationID.Equals( y.MigrationID ) &&
                       string.Equals( x.ScriptChecksum, y.ScriptChecksum ) &&
                       string.Equals( x.ScriptFilename, y.ScriptFilename ) &&
                       x.CompletedAt.Equals( y.CompletedAt ) && x.Deployed == y.Deployed &&
                       x.SequenceNumber == y.SequenceNumber;
            }

            public int GetHashCode( MigrationLog obj )
            {
                // Combines the same six fields used in Equals, so equal rows always hash alike;
                // unchecked lets the multiply-by-397 steps wrap on overflow without throwing.
                unchecked
                {
                    var hashCode = obj.MigrationID.GetHashCode();
                    // A null checksum or filename adds zero instead of throwing.
                    hashCode = ( hashCode * 397 ) ^ ( obj.ScriptChecksum != null ? obj.ScriptChecksum.GetHashCode() : 0 );
                    hashCode = ( hashCode * 397 ) ^ ( obj.ScriptFilename != null ? obj.ScriptFilename.GetHashCode() : 0 );
                    hashCode = ( hashCode * 397 ) ^ ( obj.CompletedAt.GetHashCode() );
                    hashCode = ( hashCode * 397 ) ^ ( obj.Deployed.GetHashCode() );
                    hashCode = ( hashCode * 397 ) ^ obj.SequenceNumber;
                    return hashCode;
                }
            }
        }
    }
}
