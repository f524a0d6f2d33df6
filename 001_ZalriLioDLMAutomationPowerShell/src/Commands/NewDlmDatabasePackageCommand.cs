/*
 * Declares the New-DlmDatabasePackage parameters. A required project comes from the pipeline. The
 * package id and version are checked by validation attributes before the implementation parses
 * them. An optional description and optional schema documentation can be added to the package.
 */
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.PowerShell.Validation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsCommon.New, "DlmDatabasePackage")]
    [OutputType(typeof(IBuildArtifact))]
    public class NewDlmDatabasePackageCommand : DlmAutomationCommandBase<NewDlmDatabasePackageCommand, NewDlmDatabasePackageCommandImpl>
    {
        [ValidateNotNull]
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        public IProject InputObject { get; set; }

        /// <summary>
        /// Because of this attribute and ValidateSemanticVersion below, the Impl constructs its
        /// NuGet id and version types without checks of its own.
        /// </summary>
        [ValidateNuGetPackageId]
        [Parameter(Mandatory = true)]
        public string PackageId { get; set; }

        [ValidateSemanticVersion]
        [Parameter(Mandatory = true)]
        public string PackageVersion { get; set; }

        [Parameter(Mandatory = false)]
        public string PackageDescription { get; set; }

        [Parameter(Mandatory = false)]
        public SchemaDocumentation Documentation { get; set; }
    }
}
