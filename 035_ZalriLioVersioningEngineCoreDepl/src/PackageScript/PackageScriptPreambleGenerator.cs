/*
 * Renders the "Preamble" template of a package script. It gathers the target database name,
 * generation time, machine name, package version, last and baseline migration versions, product
 * version and variable definitions, and adds each as a named template attribute.
 * PackageScriptPreambleInfo, built through its fluent builder, carries the per-run values. The
 * parsed scripts and settings come from PackageScriptGenerationInfo.
 */
using System.Linq;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.VariableDefinitions;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal sealed class PackageScriptPreambleGenerator : IPackageScriptPreambleGenerator
    {
        /// <summary>
        /// These strings are the attribute names passed to the Preamble template; each must match
        /// the name the template uses for the value to appear.
        /// </summary>
        private const string TargetDatabaseNameAttribute = "targetDatabaseName";
        private const string ScriptGenerationTimeAttribute = "scriptGenerationTime";
        private const string MachineNameAttribute = "machineName";
        private const string PackageVersionAttribute = "packageVersion";
        private const string LastMigrationVersionAttribute = "lastMigrationVersion";
        private const string BaselineVersionAttribute = "baselineVersion";
        private const string ProductVersionNumberAttribute = "productVersionNumber";
        private const string VariableDefinitionsAttribute = "variableDefinitions";
        private const string MandatoryVariablesAttribute = "mandatoryVariables";
        /// <summary>
        /// "G" is the general date/time pattern and is formatted with the current culture, so the
        /// generation time text depends on the machine's culture settings.
        /// </summary>
        private const string DateFormat = "G";

        private readonly ITemplateLibrary _templateLibrary;
        private readonly IPackageVersionRetriever _packageVersionRetriever;
        private readonly IVariableDefinitionRetriever _variableDefinitionRetriever;

        public PackageScriptPreambleGenerator(ITemplateLibrary templateLibrary,
            IPackageVersionRetriever packageVersionRetriever,
            IVariableDefinitionRetriever variableDefinitionRetriever)
        {
            _templateLibrary = templateLibrary;
            _packageVersionRetriever = packageVersionRetriever;
            _variableDefinitionRetriever = variableDefinitionRetriever;
        }

        public string GenerateScriptPreamble(TemplateGroup templateGroup,
            PackageScriptGenerationInfo packageScriptGenerationInfo)
        {
            var scriptPreambleInfo = packageScriptGenerationInfo.ScriptPreambleInfo;
            var settings = packageScriptGenerationInfo.Settings;

            var baselineVersion = packageScriptGenerationInfo.ParsedScripts.BaselineVersion;
            var lastMigrationVersion = packageScriptGenerationInfo.ParsedScripts.LastMigrationVersion;

            // The package version string is derived from the settings together with the last
            // migration version.
            var packageVersionString = _packageVersionRetriever.GetPackageVersionString(settings, lastMigrationVersion);

            // ToList materialises the definitions once, so the two projections below read the same
            // list instead of enumerating the retriever's result twice.
            var variableDefinitions = _variableDefinitionRetriever.GetVariableDefinitions(scriptPreambleInfo.TargetDatabaseName, settings).ToList();

            // Only values are escaped; names are passed through unchanged.
            var variableDefinitionModels = variableDefinitions.Select(x => new VariableDefinitionModel(x.Name, EscapeCmdLineArg(x.Value))).ToList();
            // The mandatory names stay a lazy query over the materialised list and are evaluated
            // only when enumerated.
            var mandatoryVariableDefinitions = variableDefinitions.Where(x => x.Mandatory).Select(x => x.Name);

            // Each Add returns the same template, so the chain sets every attribute before Render
            // produces the final string.
            return _templateLibrary.GetTemplate(templateGroup, "Preamble")
                .Add(TargetDatabaseNameAttribute, scriptPreambleInfo.TargetDatabaseName)
                .Add(ScriptGenerationTimeAttribute, scriptPreambleInfo.ScriptGenerationTime.ToString(DateFormat))
                .Add(MachineNameAttribute, scriptPreambleInfo.MachineName)
                .Add(PackageVersionAttribute, packageVersionString)
                .Add(LastMigrationVersionAttribute, lastMigrationVersion)
                .Add(BaselineVersionAttribute, baselineVersion)
                .Add(ProductVersionNumberAttribute, scriptPreambleInfo.ProductVersionNumber)
                .Add(VariableDefinitionsAttribute, variableDefinitionModels)
                .Add(MandatoryVariablesAttribute, mandatoryVariableDefinitions)
                .Render();
        }

        private static string EscapeCmdLineArg(string arg)
        {
            // Doubles each double quote, so a value written as say "hi" becomes say ""hi"". A null
            // value throws NullReferenceException here.
            return arg.Replace("\"", "\"\"");
        }
    }

    /// <summary>
    /// Immutable per-run preamble data filled through Builder. Unset strings stay null, and an
    /// unset ScriptGenerationTime is default(DateTimeOffset).
    /// </summary>
    public sealed class PackageScriptPreambleInfo
    {
        public string TargetDatabaseName { get; }
        public System.DateTimeOffset ScriptGenerationTime { get; }
        public string MachineName { get; }
        public string ProductVersionNumber { get; }

        private PackageScriptPreambleInfo(Builder builder)
        {
            TargetDatabaseName = builder.TargetDatabaseName;
            ScriptGenerationTime = builder.ScriptGenerationTime;
            MachineName = builder.MachineName;
            ProductVersionNumber = builder.ProductVersionNumber;
        }

        public static Builder CreateBuilder() => new Builder();

        public sealed class Builder
        {
            internal string TargetDatabaseName { get; private set; }
            internal System.DateTimeOffset ScriptGenerationTime { get; private set; }
            internal string MachineName { get; private set; }
            internal string ProductVersionNumber { get; private set; }

            public Builder SetTargetDatabaseName(string targetDatabaseName)
            {
                TargetDatabaseName = targetDatabaseName;
                return this;
            }

            public Builder SetScriptGenerationTime(System.DateTimeOffset scriptGenerationTime)
            {
                ScriptGenerationTime = scriptGenerationTime;
                return this;
            }

            public Builder SetMachineName(string machineName)
            {
                MachineName = machineName;
                return this;
            }

            public Builder SetProductVersionNumber(string productVersionNumber)
            {
                ProductVersionNumber = productVersionNumber;
                return this;
            }

            public PackageScriptPreambleInfo Build() => new PackageScriptPreambleInfo(this);
        }
    }
}
