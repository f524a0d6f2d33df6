/*
 * Resolves a project folder's schema-object subfolder by appending a fixed name, also used by the
 * database project factory.
 */
using System.IO;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
	public static class SchemaObjectDirectoryProvider
	{
		internal const string DeclarationSubFolderName = "Foo";

		public static DirectoryInfo GetSchemaObjectSubDir(string projectFolder)
		{        
			return new DirectoryInfo(Path.Combine(projectFolder, DeclarationSubFolderName));
		}
	}
}
