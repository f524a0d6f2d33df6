/*
 * Turns a project into a build artifact for each pipeline input. The validated id and version are
 * wrapped in NuGet types, and metadata is built from their string forms and the description. The
 * artifact creator gets the project, the metadata and any documentation. Usage is then reported
 * and the artifact is written out. The logging and FUR dictionaries only read parameters and never
 * call the creator.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Shared.FUR;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class NewDlmDatabasePackageCommandImpl : DlmAutomationCommandImpl<NewDlmDatabasePackageCommand>
    {
        /// <summary>
        /// Called once per successfully created artifact in Process.
        /// </summary>
        readonly IProductUsageReporter _productUsageReporter;
        readonly IBuildArtifactCreator _buildArtifactCreator;

        public NewDlmDatabasePackageCommandImpl(NewDlmDatabasePackageCommand cmdlet,
                                              CmdletServices services,
                                              IProductUsageReporter productUsageReporter,
                                              IBuildArtifactCreator buildArtifactCreator) : base(cmdlet, services)
        {
            _productUsageReporter = productUsageReporter;
            _buildArtifactCreator = buildArtifactCreator;
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
                       {{"InputObject", Cmdlet.InputObject},
                           {"PackageId", Cmdlet.PackageId},
                           {"PackageVersion", Cmdlet.PackageVersion},
                           {"PackageDescription", Cmdlet.PackageDescription},
                           {"Documentation", Cmdlet.Documentation}};
        }

        protected override void Process()
        {
            var packageId = new NuGetPackageId(Cmdlet.PackageId);
            var resolvedVersion = new NuGet.SemanticVersion(Cmdlet.PackageVersion);
            var inputObject = Cmdlet.InputObject;
            // The metadata gets the id's Value and the parsed version's ToString(), not the raw
            // parameter strings.
            var buildArtifactMetadata = new BuildArtifactMetadata(packageId.Value, resolvedVersion.ToString(), Cmdlet.PackageDescription);
            var buildArtifact = _buildArtifactCreator.Create(inputObject, buildArtifactMetadata, Cmdlet.Documentation);
            // Runs only after Create returns, so a creation that throws is not reported as usage.
            _productUsageReporter.ReportProductUsage(ProductUsageType.BuildDatabasePackage);
            Cmdlet.WriteObject(buildArtifact);
        }

        protected override IDictionary<string, object> GetFURProperties()
        {
            // Records only whether documentation was attached, as a bool.
            return new Dictionary<string, object>
                       {{"IncludesDocumentation", Cmdlet.Documentation != null}};
        }
    }
}
