/*
 * Loads a project's scripts into one Scripts value, or parses and validates them into
 * ParsedScripts. The second LoadAndParseAndValidateScripts overload restricts loading to the files
 * listed, matching the filesToLoad overloads of IMigrationCollectionLoader.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
    public interface IScriptsLoader
    {
        Scripts LoadScripts(ProjectFileSystemInfo projectFileSystemInfo);

        ParsedScripts LoadAndParseAndValidateScripts(ProjectFileSystemInfo projectFileSystemInfo,
            ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings);

        ParsedScripts LoadAndParseAndValidateScripts(ProjectFileSystemInfo projectFileSystemInfo,
            ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings, IReadOnlyCollection<string> filesToLoad);
    }
}
