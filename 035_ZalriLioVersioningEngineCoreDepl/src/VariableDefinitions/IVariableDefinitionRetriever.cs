/*
 * Declares how variable definitions are gathered for deployment scripts. One overload takes a
 * target database name plus settings, and another also takes database paths and a deploy path.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.VariableDefinitions
{
    public interface IVariableDefinitionRetriever
    {
        IEnumerable<VariableDefinition> GetVariableDefinitions(string targetDatabaseName, DatabaseProjectSettings settings);
        IEnumerable<VariableDefinition> GetVariableDefinitions(string targetDatabaseName, DatabaseProjectSettings settings, DatabasePaths databasePaths, string deployPath);
        /// <summary>
        /// This is the only member that works from settings alone, with no target database name.
        /// </summary>
        IEnumerable<VariableDefinition> GetVariableDefinitionsFromSettings(DatabaseProjectSettings settings);
    }
}
