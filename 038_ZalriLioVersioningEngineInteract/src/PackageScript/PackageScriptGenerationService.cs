/*
 * Builds a package deployment script and writes it to a writer the caller supplies. Preamble
 * details come from the target database name, and internal schema details come from the project
 * settings. Both are bundled with the parsed scripts and the monitor flag into one generation info
 * object. That object goes to the package script generator, which uses its Azure variant when the
 * target platform is detected as Azure.
 */
using System.IO;
using JetBrains.Annotations;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.DatabaseIdentification;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Version;

namespace ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.PackageScript;

public interface IPackageScriptGenerationService
{
    /// <summary>
    /// The result is written to streamWriter rather than returned. sqlDsp only decides which
    /// generator path runs, and integrateWithSqlMonitor is passed through unchanged inside the
    /// generation info.
    /// </summary>
    void GeneratePackageDeploymentScript(
        TextWriter streamWriter,
        ParsedScripts parsedScripts,
        DatabaseProjectSettings settings,
        string databaseName,
        SqlDsp sqlDsp,
        bool integrateWithSqlMonitor);
}

internal sealed class PackageScriptGenerationService : IPackageScriptGenerationService
{
    private readonly IInternalSchemaInfoRetriever _internalSchemaInfoRetriever;
    private readonly IPackageScriptPreambleInfoFactory _scriptPreambleInfoFactory;
    private readonly IPackageScriptGenerator _packageScriptGenerator;
    private readonly IAzureDatabaseChecker _azureDatabaseChecker;

    public PackageScriptGenerationService(
        IInternalSchemaInfoRetriever internalSchemaInfoRetriever,
        IPackageScriptPreambleInfoFactory scriptPreambleInfoFactory,
        IPackageScriptGenerator packageScriptGenerator,
        IAzureDatabaseChecker azureDatabaseChecker)
    {
        _internalSchemaInfoRetriever = internalSchemaInfoRetriever;
        _scriptPreambleInfoFactory = scriptPreambleInfoFactory;
        _packageScriptGenerator = packageScriptGenerator;
        _azureDatabaseChecker = azureDatabaseChecker;
    }

    public void GeneratePackageDeploymentScript(
        [NotNull] TextWriter streamWriter,
        [NotNull] ParsedScripts parsedScripts,
        [NotNull] DatabaseProjectSettings settings,
        [NotNull] string databaseName,
        [NotNull] SqlDsp sqlDsp,
        bool integrateWithSqlMonitor)
    {
        // The preamble stamps the current local time and machine name, so two calls for the same
        // database generally produce scripts with different headers.
        PackageScriptPreambleInfo scriptPreambleInfo = _scriptPreambleInfoFactory.GetScriptPreambleInfo(databaseName);

        InternalSchemaInfo internalSchemaInfo = _internalSchemaInfoRetriever.GetInternalSchemaInfo(settings);

        // This single info object feeds both branches below, so any new input to generation has to
        // travel inside it for the Azure and non-Azure paths alike.
        var packageScriptGenerationInfo = new PackageScriptGenerationInfo(
            scriptPreambleInfo,
            internalSchemaInfo,
            parsedScripts,
            settings,
            integrateWithSqlMonitor);

        // The platform check is the only place sqlDsp is used.
        if (_azureDatabaseChecker.IsDatabaseAzure(sqlDsp))
            _packageScriptGenerator.GeneratePackageDeploymentScriptForAzure(streamWriter, packageScriptGenerationInfo);
        else
            _packageScriptGenerator.GeneratePackageDeploymentScript(streamWriter, packageScriptGenerationInfo);
    }
}
