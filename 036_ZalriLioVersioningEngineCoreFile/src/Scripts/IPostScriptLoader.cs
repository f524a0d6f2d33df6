/*
 * Contract that loads the project's post-deployment scripts as PostScript values from its
 * filesystem information.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    public interface IPostScriptLoader
    {
        IEnumerable<PostScript> Load(ProjectFileSystemInfo projectFileSystemInfo);
    }
}
