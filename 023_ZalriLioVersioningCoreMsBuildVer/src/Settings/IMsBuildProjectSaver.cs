/*
 * Contract for persisting an MSBuild Project after its properties change.
 */
using Microsoft.Build.Evaluation;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	public interface IMsBuildProjectSaver
	{
		void Save(Project project);
	}
}
