/*
 * Contract that loads the project's pre-deployment scripts as PreScript values from its filesystem
 * information.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    public interface IPreScriptLoader
    {
        IEnumerable<PreScript> Load(ProjectFileSystemInfo projectFileSystemInfo);
    }
}
