using System.Collections.Generic;

using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Validation
{
	/// <summary>
	/// Validates that all scripts that are included in msbuild are included in the project build
	/// and vice-versa. I.e. no scripts are included in the build, and no files are included/excluded in
	/// msbuild.
	/// 
	/// This is to ensure that the twain are always consistent (i.e. if a file is removed/added, we have to remove/add
	/// them in msbuild). 
	/// </summary>
	public interface IMigrationInclusionValidator
	{
		void VerifyAllScriptFilesIncluded(IEnumerable<string> buildScriptPaths, ProjectFileSystemInfo projectFileSystemInfo);
	}
}
