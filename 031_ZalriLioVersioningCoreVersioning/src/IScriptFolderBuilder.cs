/*
 * Contract for turning database differences into script files under a destination folder. The
 * project settings, sync type, comparison options and dependency rule violations shape where the
 * files go.
 */
namespace ZalriLio.Versioning.Core.VersioningProjectFilesystem
{
    using System.Collections.Generic;
    using System.IO;
    using ZalriLio.Versioning.Core.Dependencies;
    using ZalriLio.Versioning.Core.VersioningProject;
    using ReadyRoll.Comparison;

    public interface IScriptFolderBuilder
    {
        void BuildFromDifferences(IDatabaseProject databaseProject, ProjectSyncType syncType, IDatabaseDifferences differences, IComparisonOptions options, DirectoryInfo destinationFolder, IReadOnlyCollection<IDependencyRuleViolation> dependencyRuleViolations);
    }
}
