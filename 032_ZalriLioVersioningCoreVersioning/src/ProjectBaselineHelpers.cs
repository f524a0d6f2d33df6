/*
 * Picks, in the given order, the project migrations whose id appears in the migration log. The ids
 * go into a hash set, so each lookup is constant time and repeated log ids collapse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public static class ProjectBaselineHelpers
    {
        public static IReadOnlyCollection<IMigration> GetProjectBaselineForTarget(
            IEnumerable<IMigration> migrations,
            IEnumerable<MigrationLog> appliedDbMigrations)
        {
            var appliedMigrationIds = new HashSet<Guid>(appliedDbMigrations.Select(o => o.MigrationID));

            return migrations.Where(o => appliedMigrationIds.Contains(o.Metadata.Id)).ToList();
        }
    }
}
