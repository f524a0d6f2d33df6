/*
 * Supplies the comparer that orders deploy-once migrations under semantic versioning. Two
 * migrations are compared by the semantic version parsed from the name of each one's parent
 * folder. Ties are broken by file name, ignoring case and using the invariant culture.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;
using System.IO;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder
{
    internal sealed class SemanticVersioningOrderingStrategy : IMigrationOrderingStrategy
    {
        private readonly ISemanticVersionParser _semanticVersionParser;

        public SemanticVersioningOrderingStrategy(ISemanticVersionParser semanticVersionParser)
        {
            _semanticVersionParser = semanticVersionParser;
        }

        public MigrationOrderingStrategy StrategyType { get; } = MigrationOrderingStrategy.SemanticVersioning;

        public IComparer<ChangeScriptWithFilePath<DeployOnceMigration>> GetMigrationComparer()
        {
            return Comparer<ChangeScriptWithFilePath<DeployOnceMigration>>.Create(CompareUsingSemanticVersion);
        }

        private int CompareUsingSemanticVersion(ChangeScriptWithFilePath<DeployOnceMigration> migration1, ChangeScriptWithFilePath<DeployOnceMigration> migration2)
        {
            var result = ParseSemanticVersion(migration1).CompareTo(ParseSemanticVersion(migration2));
            // For two scripts in the same folder, such as 1.0.0\001_b.sql and 1.0.0\002_a.sql, the
            // versions tie and the file names decide, so 001_b.sql comes first. This tie-break is
            // plain string order, so "1000_x.sql" sorts before "999_y.sql".
            return (result == 0) ? CompareUsingFileName(migration1.FilePath, migration2.FilePath) : result;
        }

        private SemanticVersion ParseSemanticVersion(ChangeScriptWithFilePath<DeployOnceMigration> migration)
        {
            // For "...\Migrations\1.2.0\001_x.sql", the text parsed here is "1.2.0".
            return _semanticVersionParser.Parse(Path.GetFileName(Path.GetDirectoryName(migration.FilePath)));
        }

        private static int CompareUsingFileName(string filePath1, string filePath2)
        {
            return string.Compare(Path.GetFileName(filePath1), Path.GetFileName(filePath2), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
