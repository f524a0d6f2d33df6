/*
 * Sorts deploy-once migrations by their whole file path, case-insensitively under the invariant
 * culture, so folder names decide the order before file names do; it is the strategy selected when
 * the project setting is FilePath.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder
{
	internal sealed class FilePathBasedOrderingStrategy : IMigrationOrderingStrategy
	{
		public MigrationOrderingStrategy StrategyType { get { return MigrationOrderingStrategy.FilePath; } }

		public IComparer<ChangeScriptWithFilePath<DeployOnceMigration>> GetMigrationComparer()
		{
			return Comparer<ChangeScriptWithFilePath<DeployOnceMigration>>.Create(CompareUsingFilePath);
		}

		private static int CompareUsingFilePath(ChangeScriptWithFilePath<DeployOnceMigration> migration1, ChangeScriptWithFilePath<DeployOnceMigration> migration2)
		{
			// Example: A/2.sql sorts before b/1.sql because the folder parts differ first and case
			// is ignored.
			return string.Compare(migration1.FilePath, migration2.FilePath, System.StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
