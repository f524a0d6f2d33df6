/*
 * Produces the opening text of a patch script from the "Preamble" template. GenerateScriptPreamble
 * asks the package-version retriever for a version string based on the last migration version. It
 * sums the deploy and mark-as-deployed counts across migrations and programmable objects. It also
 * fetches variable definitions for the target database and paths, escaping each value's double
 * quotes. All these values, plus the preamble info's names and timestamp, are then bound to the
 * template and rendered.
 */
using System;
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.VariableDefinitions;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    internal class PatchScriptPreambleGenerator : IPatchScriptPreambleGenerator
    {
        private const string TargetDatabaseNameAttribute = "targetDatabaseName";
        private const string TargetInstanceAttribute = "targetInstance";
        private const string ScriptGenerationTimeAttribute = "scriptGenerationTime";
        private const string MachineNameAttribute = "machineName";
        private const string PackageVersionAttribute = "packageVersion";
        private const string LastMigrationVersionAttribute = "lastMigrationVersion";
        private const string BaselineVersionAttribute = "baselineVersion";
        private const string ProductVersionNumberAttribute = "productVersionNumber";
        private const string MigrationsPendingAttribute = "migrationsPending";
        private const string BaselineMigrationCountAttribute = "baselineMigrationCount";
        private const string VariableDefinitionsAttribute = "variableDefinitions";
        /// <summary>
        /// The "G" standard format is the general date with long time, and it follows the current
        /// culture's conventions.
        /// </summary>
        private const string DateFormat = "G";

        private readonly ITemplateLibrary _templateLibrary;
        private readonly IPackageVersionRetriever _packageVersionRetriever;
        private readonly IVariableDefinitionRetriever _variableDefinitionRetriever;

        public PatchScriptPreambleGenerator(ITemplateLibrary templateLibrary, IPackageVersionRetriever packageVersionRetriever, IVariableDefinitionRetriever variableDefinitionRetriever)
        {
            _templateLibrary = templateLibrary;
            _packageVersionRetriever = packageVersionRetriever;
            _variableDefinitionRetriever = variableDefinitionRetriever;
        }

        public string GenerateScriptPreamble(TemplateGroup templateGroup, PatchScriptPreambleInfo preambleInfo,
            PatchChangeScripts patchChangeScripts, DatabaseProjectSettings settings)
        {
            var packageVersion =
                _packageVersionRetriever.GetPackageVersionString(settings, patchChangeScripts.LastMigrationVersion);

            // This is the baseline count. For example, 3 migrations plus 1 programmable object to
            // mark as deployed gives 4.
            var totalMigrationsToBeMarkedAsDeployed = patchChangeScripts.MigrationsToMarkAsDeployed.Count +
                                                      patchChangeScripts.ProgrammableObjectsToMarkAsDeployed.Count;

            // This value is sent to the template as a string. For example, 2 migrations plus 5
            // programmable objects to deploy renders as "7".
            var totalMigrationsToDeploy = patchChangeScripts.MigrationsToDeploy.Count +
                                          patchChangeScripts.ProgrammableObjectsToDeploy.Count;

            // ToList materializes the definitions once, so the retriever is not re-queried when
            // the template enumerates them.
            var variableDefinitions = _variableDefinitionRetriever
                .GetVariableDefinitions(
                    preambleInfo.TargetDatabaseName,
                    settings,
                    preambleInfo.DatabasePaths,
                    preambleInfo.DeployPath)
                .Select(x => new VariableDefinitionModel(x.Name, EscapeCmdLineArg(x.Value)))
                .ToList();

            // The template is rendered only after every attribute is added, since Render reads the
            // values bound so far.
            return _templateLibrary
                .GetTemplate(templateGroup, "Preamble")
                .Add(TargetDatabaseNameAttribute, preambleInfo.TargetDatabaseName)
                .Add(TargetInstanceAttribute, preambleInfo.InternalServerName)
                .Add(ScriptGenerationTimeAttribute, preambleInfo.ScriptGenerationTime.ToString(DateFormat))
                .Add(MachineNameAttribute, preambleInfo.MachineName)
                .Add(PackageVersionAttribute, packageVersion)
                .Add(LastMigrationVersionAttribute, patchChangeScripts.LastMigrationVersion)
                .Add(BaselineVersionAttribute, patchChangeScripts.BaselineVersion)
                .Add(ProductVersionNumberAttribute, preambleInfo.ProductVersionNumber)
                .Add(MigrationsPendingAttribute, totalMigrationsToDeploy.ToString())
                .Add(VariableDefinitionsAttribute, variableDefinitions)
                .Add(BaselineMigrationCountAttribute, totalMigrationsToBeMarkedAsDeployed > 0
                    ? (int?)totalMigrationsToBeMarkedAsDeployed
                    : null)
                .Render();
        }

        /// <summary>
        /// Doubles each double quote, so say "hi" becomes say ""hi"". No other character is
        /// changed, and a null value would throw.
        /// </summary>
        private static string EscapeCmdLineArg(string arg)
        {
            return arg.Replace("\"", "\"\"");
        }
    }
}
