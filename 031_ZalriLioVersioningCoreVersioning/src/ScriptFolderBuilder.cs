/*
 * Turns database differences into script synchronization actions, adjusts their target file paths,
 * then checks out and writes them. BuildFromDifferences first builds a comparison from the
 * differences. For DeployChanges projects whose initial import is done, it moves scripts for
 * changes bound to dependent objects, or that do not permit a transaction, into the unsupported
 * subfolder. When the matching setting is on, it then regroups new scripts into per-schema
 * folders. Checkout, Check and Execute run only after every FileName edit, so the final paths are
 * the ones checked out and written.
 */
namespace ZalriLio.Versioning.Core.VersioningProjectFilesystem
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ZalriLio.Versioning.Core.Dependencies;
    using ZalriLio.Versioning.Core.Infrastructure.Extensions;
    using ZalriLio.Versioning.Core.SqlCompare;
    using ZalriLio.Versioning.Core.VersioningProject;
    using ZalriLio.Versioning.Engine.Api;
    using ReadyRoll.Comparison;
    using ReadyRoll.Comparison.Facade;

    public class ScriptFolderBuilder : IScriptFolderBuilder
    {
        /// <summary>
        /// Receives the path of every pending script before the scripts are checked and executed.
        /// </summary>
        private readonly ISourceControl _sourceControl;

        public ScriptFolderBuilder(ISourceControl sourceControl)
        {
            _sourceControl = sourceControl;
        }

        public void BuildFromDifferences(IDatabaseProject databaseProject, ProjectSyncType syncType, IDatabaseDifferences differences, IComparisonOptions options, DirectoryInfo destinationFolder, IReadOnlyCollection<IDependencyRuleViolation> dependencyRuleViolations)
        {
            var scriptDatabaseInformation = ComparisonFactory.CreateScriptDatabaseInformation();

            var comparison = ComparisonFactory.CreateComparison();
            // Fills comparison.ScriptSynchronizationActions, whose FileName values the later steps
            // rewrite in place.
            comparison.BuildFromDifferences(differences, options, true, scriptDatabaseInformation);

            // On the first DeployChanges import, or for OfflineSchemaModel, no script is moved to
            // the unsupported subfolder.
            if (syncType == ProjectSyncType.DeployChanges && databaseProject.Settings.DeployChangesInitialImportDone)
            {
                // Filter for changes that cannot be performed on a schema with active dependent objects.
                var unsupportedDifferences = differences
                    .Where(o => DifferenceRuleValidator.IsBoundToDependentObjects(o, dependencyRuleViolations) || !o.PermitsTransaction())
                    .ToList();

                // - If there are any of the unsupported changes.
                if (unsupportedDifferences.Any())
                {
                    // Add these to a separate file folder so they can be dealt with specifically.
                    _moveUnsupportedChanges(databaseProject, comparison, unsupportedDifferences);
                }
            }

            // The sync type decides which setting enables schema folders. This runs after the
            // unsupported move, so scripts that were moved are regrouped too.
            if (syncType == ProjectSyncType.DeployChanges
                ? databaseProject.Settings.DeployChangesImportSchemaFolders
                : databaseProject.Settings.SyncToOfflineSchemaModelBySchema)
                _organiseWorkBySchema(comparison, differences, destinationFolder);

            // Use these file paths to check out files in the source control.
            _sourceControl.CheckoutFilesIfPossible(comparison.ScriptSynchronizationActions.SynchronizationActions.Keys);

            // Check runs before Execute, and both use the final, rewritten paths.
            comparison.ScriptSynchronizationActions.Check();
            comparison.ScriptSynchronizationActions.Execute();
        }

        /// <summary>
        /// Matches actions to unsupported differences by a key made of object type and
        /// owner-qualified name. For example, type T and object dbo.Orders give T_dbo.Orders, which
        /// matches a T action whose file is dbo.Orders.sql.
        /// </summary>
        private static void _moveUnsupportedChanges(IDatabaseProject databaseProject, IComparison comparison, IEnumerable<IDatabaseDifference> unsupportedDifferences)
        {
            // The HashSet drops duplicate keys and gives a fast lookup for each action.
            var unsupportedDifferenceSet = new HashSet<string>(
                unsupportedDifferences.Select(o => o.ObjectType + "_" + GetObjectName(o))
            );

            foreach (var scriptSynchronizationAction in comparison.ScriptSynchronizationActions.SynchronizationActions.Values)
            {
                string fileName = scriptSynchronizationAction.FileName;
                // Only the file name without its extension is compared, so a file not named in the
                // owner.name form is never moved.
                string scriptObjectNameFromFile = Path.GetFileNameWithoutExtension(fileName);

                // Replace swaps every separator-bounded occurrence of the DeployChanges subfolder
                // for the unsupported subfolder; a path without that segment stays unchanged.
                if (unsupportedDifferenceSet.Contains(scriptSynchronizationAction.ObjectType + "_" + scriptObjectNameFromFile))
                    scriptSynchronizationAction.FileName = fileName.Replace(
                        Path.DirectorySeparatorChar + databaseProject.Settings.DeployChangesSubFolder + Path.DirectorySeparatorChar,
                        Path.DirectorySeparatorChar + databaseProject.Settings.DeployChangesUnsupportedSubFolder + Path.DirectorySeparatorChar
                    );
            }
        }

        private static void _organiseWorkBySchema(IComparison comparison, IDatabaseDifferences differences, DirectoryInfo destinationFolder)
        {
            foreach (var action in comparison.ScriptSynchronizationActions.SynchronizationActions.Values)
            {
                var actionFile = new FileInfo(action.FileName);
                // Files that already exist keep their location. A new file is regrouped only when
                // the first difference of its object type has an owner.
                if (!actionFile.Exists && _dbObjectTypeHasOwner(action.ObjectType, differences))
                {
                    // If Before and After split dbo.Orders.sql into dbo and Orders.sql, dbo
                    // becomes the schema folder.
                    var schemaName = actionFile.Name.Before(".");
                    var fileName = actionFile.Name.After(".");

                    // Removes destinationFolder from the action's directory, ignoring case, and
                    // trims separators to leave the relative path; C:\out\Tables under C:\out
                    // gives Tables, and a null directory gives an empty string.
                    var directoryWithoutBase = Regex.Replace(actionFile.Directory?.FullName ?? string.Empty, Regex.Escape(destinationFolder.FullName), Regex.Escape(string.Empty), RegexOptions.IgnoreCase)
                        .Trim(new char[] { Path.DirectorySeparatorChar });
                    // For example, C:\out\Tables\dbo.Orders.sql becomes
                    // C:\out\dbo\Tables\Orders.sql.
                    var schemaAwareFileName = Path.Combine(destinationFolder.FullName, schemaName, directoryWithoutBase, fileName);
                    action.FileName = new FileInfo(schemaAwareFileName).FullName;
                }
            }
        }

        private static bool _dbObjectTypeHasOwner(DatabaseObjectType objectType, IDatabaseDifferences differences)
        {
            // Only the first difference of this object type decides, and it prefers ObjectIn2 over
            // ObjectIn1.
            var difference = differences.FirstOrDefault(diff => diff.ObjectType == objectType);
            if (difference == null)
                return false;
            var dbObject = difference.ObjectIn2 ?? difference.ObjectIn1;
            return dbObject.HasOwner();
        }

        private static string GetObjectName(IDatabaseDifference difference)
        {
            string objectName;
            string objectOwner;

            // Reads from ObjectIn1 only when ObjectIn2 is null.
            if (difference.ObjectIn2 == null)
            {
                objectOwner = difference.ObjectIn1.Owner;
                objectName = difference.ObjectIn1.Name;
            }
            else
            {
                objectOwner = difference.ObjectIn2.Owner;
                objectName = difference.ObjectIn2.Name;
            }

            // An empty or null owner gives just the name, e.g. Orders; otherwise it gives
            // dbo.Orders.
            return (!string.IsNullOrEmpty(objectOwner) ? objectOwner + "." : "") + objectName;
        }
    }
}
