/*
 * Declares a lookup that chooses the DeployType for a project's shadow database from the project
 * and a baseline sequence of migrations.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public interface IShadowDeployTypeProvider
    {
        DeployType GetDeployTypeForShadow(
            IDatabaseProject databaseProject,
            IEnumerable<IMigration> baseline);
    }
}
