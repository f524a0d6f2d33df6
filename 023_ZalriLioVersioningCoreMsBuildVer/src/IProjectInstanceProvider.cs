using Microsoft.Build.Execution;
using Microsoft.Build.Framework;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
	/// <summary>
	/// Gets the evaluated values of the project file.
	/// </summary>
	public interface IProjectInstanceProvider
	{
		/// <summary>
		/// Gets the evaluated project through the build engine of the running task.
		/// </summary>
		ProjectInstance GetProjectInstance(IBuildEngine buildEngine);
	}
}
