/*
 * Pairs a migration's Guid with its script subpath, and both stay fixed after construction.
 */
using System;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    [Serializable]
    public class MigrationRef
    {
        public MigrationRef(Guid migrationId, String migrationScriptSubPath)
        {
            MigrationId = migrationId;
            MigrationScriptSubPath = migrationScriptSubPath;
        }

#pragma warning disable CA1720
        public Guid MigrationId { get; }
#pragma warning restore CA1720

        public String MigrationScriptSubPath { get; }

        /// <summary>
        /// Gives the Guid in default hyphenated form, a pipe, then the subpath. A null subpath
        /// leaves nothing after the pipe.
        /// </summary>
        public String MigrationRefString => $"{MigrationId}|{MigrationScriptSubPath}";
    }
}
