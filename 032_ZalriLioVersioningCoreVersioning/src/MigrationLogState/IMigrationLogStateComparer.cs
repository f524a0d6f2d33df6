/*
 * Contract that compares two sets of migration log rows and reports their differences.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState
{
    internal interface IMigrationLogStateComparer
    {
        MigrationLogStateComparisonResult AreEqual(IEnumerable<MigrationLog> actual, IEnumerable<MigrationLog> expected);
    }
}
