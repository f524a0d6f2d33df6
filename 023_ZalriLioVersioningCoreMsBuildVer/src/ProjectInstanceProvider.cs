using System.Collections.Generic;
using Microsoft.Build.Execution;
using Microsoft.Build.Framework;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
	/// <summary>
	/// Evaluates the project file of the running task again, with the build's global properties
	/// where the engine gives them.
	/// </summary>
	internal sealed class ProjectInstanceProvider : IProjectInstanceProvider
	{
		public ProjectInstance GetProjectInstance(IBuildEngine buildEngine)
		{
			var globalProperties = (buildEngine as IBuildEngine6)?.GetGlobalProperties();
			return new ProjectInstance(buildEngine.ProjectFileOfTaskNode,
				globalProperties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(globalProperties), null);
		}
	}
}
