/*
 * Sorts deploy-once migrations by file name only, dropping the folder part and comparing
 * case-insensitively under the invariant culture; it is the strategy selected when the project
 * setting is FileName.
 */
using System.Collections.Generic;
using System.IO;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder
{
	internal sealed class FileNameBasedOrderingStrategy : IMigrationOrderingStrategy
	{
		public MigrationOrderingStrategy StrategyType { get { return MigrationOrderingStrategy.FileName; } }

		public IComparer<ChangeScriptWithFilePath<DeployOnceMigration>> GetMigrationComparer()
		{
			return Comparer<ChangeScriptWithFilePath<DeployOnceMigration>>.Create(CompareUsingFileName);
		}

		private static int CompareUsingFileName(ChangeScriptWithFilePath<DeployOnceMigration> migration1, ChangeScriptWithFilePath<DeployOnceMigration> migration2)
		{
			// Example: a/002.sql vs b/001.sql compares only 002.sql with 001.sql, so the b file
			// comes first; equal names in different folders compare as 0.
			return string.Compare(Path.GetFileName(migration1.FilePath), Path.GetFileName(migration2.FilePath), System.StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
