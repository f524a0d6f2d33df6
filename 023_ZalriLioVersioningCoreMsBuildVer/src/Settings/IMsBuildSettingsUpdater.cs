using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	/// <summary>
	/// Writes settings back into the project file at the given path.
	/// </summary>
	public interface IMsBuildSettingsUpdater
	{
		void UpdateSettings(DatabaseProjectSettings settings, string filePath);
	}
}
