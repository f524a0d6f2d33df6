/*
 * Checks that each script file found on disk is either in the build list or explicitly excluded,
 * throwing on the first that is neither. Three kinds of script paths come from the injected
 * retriever and are combined; excluded entries come from the settings' None items, resolved
 * against the project folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;


namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Validation
{
    internal sealed class MigrationInclusionValidator : IMigrationInclusionValidator
    {
        private readonly IScriptFileRetriever _scriptFileRetriever;

        public MigrationInclusionValidator(IScriptFileRetriever scriptFileRetriever)
        {
            _scriptFileRetriever = scriptFileRetriever;
        }

        public void VerifyAllScriptFilesIncluded(IEnumerable<string> buildScriptPaths, ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Union keeps first-seen order without duplicates, so additional scripts sorted by
            // path are checked first, then routines, then migrations sorted by file name.
            var additionalScripts = _scriptFileRetriever.GetAdditionalScripts(projectFileSystemInfo).OrderBy(x => x);
            var routines = _scriptFileRetriever.GetProgrammableObjectScripts(projectFileSystemInfo).OrderBy(x => x).ToList();
            var migrationScripts = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo).OrderBy(Path.GetFileName);
            // Only paths present on disk but absent from the build list are checked; comparison is
            // ordinal and case-sensitive.
            var scriptsNotInBuild = additionalScripts.Union(routines).Union(migrationScripts).Except(buildScriptPaths);

            var rawExcludedSettings = projectFileSystemInfo.DatabaseProjectSettings.None;
            // Relative keys are joined to the project folder, e.g. "Migrations/001.sql" under
            // "/proj" gives "/proj/Migrations/001.sql"; rooted keys stay as they are, and matching
            // ignores case.
            var excludedFullPaths = rawExcludedSettings
                                .Select((o) => Path.Combine(projectFileSystemInfo.ProjectFolderPath, o.Key));
            var excludedFilesHashSet = new HashSet<string>(excludedFullPaths, StringComparer.OrdinalIgnoreCase);

            foreach (var scriptPath in scriptsNotInBuild)
            {
                if (!excludedFilesHashSet.Contains(scriptPath))
                {
                    throw new FileException($"Error in migration {scriptPath}': This script is excluded from the project. Please either remove the file from disk or add it into the project.", scriptPath);
                }
            }
        }
    }
}
