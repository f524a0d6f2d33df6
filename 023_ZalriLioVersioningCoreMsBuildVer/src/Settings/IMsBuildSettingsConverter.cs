/*
 * Contract that turns MSBuild-mapped raw settings into engine-level DatabaseProjectSettings.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	internal interface IMsBuildSettingsConverter
	{
		DatabaseProjectSettings Convert(MsBuildDatabaseProjectSettings msBuildSettings);
	}
}
