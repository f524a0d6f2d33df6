/*
 * Contract for reading DatabaseProjectSettings either from an editable evaluated Project or from a
 * ProjectInstance snapshot.
 */
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;

using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	public interface IMsBuildSettingsLoader
	{
		DatabaseProjectSettings LoadSettings(Project project);
		DatabaseProjectSettings LoadSettings(ProjectInstance projectInstance);
	}
}
