/*
 * Classifies how a target database's migration log relates to the project's scripts, and splits
 * the scripts into those already logged and those still to deploy. The database existence checker
 * gates everything. The log helpers read the latest log row per migration, then match deploy-once
 * migrations by id alone and programmable objects by id plus checksum. ProjectBaselineHelpers
 * supplies the logged subset, and the mix of logged and unlogged scripts picks the BaselineSource.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal sealed class BaselineStatusProvider : IBaselineStatusProvider
    {
        private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
        private readonly IMigrationLogHelpers _migrationLogHelpers;

        public BaselineStatusProvider(IMigrationLogHelpers migrationLogHelpers,
            IDatabaseExistenceChecker databaseExistenceChecker)
        {
            _migrationLogHelpers = migrationLogHelpers;
            _databaseExistenceChecker = databaseExistenceChecker;
        }

        public BaselineSource GetBaselineForTargetDatabase(Scripts scripts,
            IDatabaseProject databaseProject,
            DatabaseConnectionInfo connProperties,
            out IReadOnlyCollection<IMigration> baselineMigrations,
            out IReadOnlyCollection<IMigration> unappliedMigrations)
        {
            var databaseExists = _databaseExistenceChecker.DatabaseExists(connProperties);
            // Without a database both outputs are null rather than empty, so callers must check
            // for the Unknown result before using them.
            if (!databaseExists)
            {
                baselineMigrations = null;
                unappliedMigrations = null;
                return BaselineSource.Unknown;
            }

            var appliedMigrations = _migrationLogHelpers.GetAppliedMigrations(connProperties,
                databaseProject.Settings.MigrationLogSchemaName).ToList();

            var baseScripts =
                scripts.Migrations.Cast<IMigration>().Concat(scripts.ProgrammableObjects.Cast<IMigration>()).ToList();

            baselineMigrations = ProjectBaselineHelpers.GetProjectBaselineForTarget(baseScripts,
                appliedMigrations);

            var scriptsWithoutLogEntry = baseScripts.Except(baselineMigrations);

            var deployOnceAppliedMigrations =
                _migrationLogHelpers.GetAppliedDeployOnceMigrations(scripts.Migrations, appliedMigrations);

            var deployChangesAppliedMigrations =
                _migrationLogHelpers.GetAppliedDeployChangesMigrations(scripts.ProgrammableObjects, appliedMigrations);

            // A programmable object whose checksum changed since it was logged stays unapplied,
            // while a deploy-once migration counts as applied once its id is logged. For example,
            // if edited migration M1 and edited view V1 are both logged, only V1 lands in
            // unappliedMigrations.
            unappliedMigrations =
                baseScripts.Except(deployOnceAppliedMigrations).Except(deployChangesAppliedMigrations).ToList();

            // For example, three scripts with two logged gives LastDeployed, all three logged
            // gives Tip, none logged gives Pending, and no scripts at all gives None.
            if (baselineMigrations.Any())
            {
                return scriptsWithoutLogEntry.Any() ?
                    BaselineSource.LastDeployed :
                    BaselineSource.Tip;
            }

            return !scriptsWithoutLogEntry.Any() ?
                BaselineSource.None :
                BaselineSource.Pending;
        }
    }
}
