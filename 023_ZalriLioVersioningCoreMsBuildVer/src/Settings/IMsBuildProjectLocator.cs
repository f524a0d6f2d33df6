/*
 * Contract that resolves a file path to an evaluated MSBuild Project.
 */
using Microsoft.Build.Evaluation;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	public interface IMsBuildProjectLocator
	{
		Project GetMsBuildProjectFromPath(string filePath);
	}
}
