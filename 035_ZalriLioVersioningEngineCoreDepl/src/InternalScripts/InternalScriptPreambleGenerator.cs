/*
 * Renders the script preamble. One collaborator supplies a package version string and another
 * supplies the variable definitions for the target database. Each variable value is quoted, and
 * both inputs go into the "Preamble" template of the caller's template group.
 * InternalScriptPreambleInfo carries the target database name, database paths and deploy path into
 * the variable lookup. It is built through its nested Builder, whose values are copied when Build
 * is called.
 */
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.VariableDefinitions;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts
{
    internal class InternalScriptPreambleGenerator : IInternalScriptPreambleGenerator
    {
        private const string PackageVersionAttribute = "packageVersion";
        private const string VariableDefinitionsAttribute = "variableDefinitions";

        private readonly ITemplateLibrary _templateLibrary;
        private readonly IPackageVersionRetriever _packageVersionRetriever;
        private readonly IVariableDefinitionRetriever _variableDefinitionRetriever;
        #region Constructor(s)

        public InternalScriptPreambleGenerator(ITemplateLibrary templateLibrary, IPackageVersionRetriever packageVersionRetriever, IVariableDefinitionRetriever variableDefinitionRetriever)
        {
            _templateLibrary = templateLibrary;
            _packageVersionRetriever = packageVersionRetriever;
            _variableDefinitionRetriever = variableDefinitionRetriever;
        }

        #endregion

        #region Implementation of IInternalScriptPreambleGenerator

        public string GenerateScriptPreamble(TemplateGroup templateGroup, InternalScriptPreambleInfo scriptPreambleInfo, IMigrationVersion lastMigrationVersion, DatabaseProjectSettings settings)
        {
            var versionString = _packageVersionRetriever.GetPackageVersionString(settings, lastMigrationVersion);

            // Each definition is rebuilt with its name kept and its value escaped. ToList
            // evaluates the retriever's sequence once, before the template is filled.
            var variableDefinitions = _variableDefinitionRetriever.GetVariableDefinitions(scriptPreambleInfo.TargetDatabaseName, settings, scriptPreambleInfo.DatabasePaths, scriptPreambleInfo.DeployPath)
                                                                  .Select(x => new VariableDefinitionModel(x.Name, EscapeCmdLineArg(x.Value))).ToList();

            return _templateLibrary.GetTemplate(templateGroup, "Preamble")
                                   .Add(VariableDefinitionsAttribute, variableDefinitions)
                                   .Add(PackageVersionAttribute, versionString)
                                   .Render();
        }

        /// <summary>
        /// Doubles every double quote so the value can sit inside a quoted command-line argument,
        /// e.g. a"b becomes a""b. A null value throws here, because Replace is called on it.
        /// </summary>
        private static string EscapeCmdLineArg(string arg)
        {
            return arg.Replace("\"", "\"\"");
        }

        #endregion
    }

    /// <summary>
    /// Immutable carrier of the inputs the preamble needs; the constructor is private, so
    /// CreateBuilder followed by Build is the only way to create one.
    /// </summary>
    public sealed class InternalScriptPreambleInfo
    {
        public string TargetDatabaseName { get; }
        public DatabasePaths DatabasePaths { get; }
        public string DeployPath { get; }

        private InternalScriptPreambleInfo(Builder builder)
        {
            TargetDatabaseName = builder.TargetDatabaseName;
            DatabasePaths = builder.DatabasePaths;
            DeployPath = builder.DeployPath;
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Each setter overwrites the previous value and returns the same builder so calls can
        /// chain. Any value never set stays null in the built object, and each Build call copies
        /// the values current at that moment.
        /// </summary>
        public sealed class Builder
        {
            internal string TargetDatabaseName { get; private set; }
            internal DatabasePaths DatabasePaths { get; private set; }
            internal string DeployPath { get; private set; }

            public Builder SetTargetDatabaseName(string targetDatabaseName)
            {
                TargetDatabaseName = targetDatabaseName;

                return this;
            }

            public Builder SetDatabasePaths(DatabasePaths databasePaths)
            {
                DatabasePaths = databasePaths;

                return this;
            }

            public Builder SetDeployPath(string deployPath)
            {
                DeployPath = deployPath;

                return this;
            }

            public InternalScriptPreambleInfo Build()
            {
                return new InternalScriptPreambleInfo(this);
            }
        }
    }
}
