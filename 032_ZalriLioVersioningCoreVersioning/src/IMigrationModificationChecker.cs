/*
 * Contract that tells whether a migration's current content differs from what its log row recorded
 * at deployment.
 */
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using System.Security.Cryptography;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public interface IMigrationModificationChecker
    {
        bool HasBeenModifiedSinceDeployment( IMigration migration, MigrationLog appliedMigr );
    }
}
