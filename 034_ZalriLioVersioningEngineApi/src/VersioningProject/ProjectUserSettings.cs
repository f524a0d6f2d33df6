/*
 * Holds per-user project settings: a development connection string and a shadow-database flag that
 * may be left null.
 */
using System;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public class ProjectUserSettings
    {
        public String DevelopmentDatabaseConnectionString { get; set; }

        public bool? AlwaysUseDefaultConnectionForShadowDatabase { get; set; }
    }
}
