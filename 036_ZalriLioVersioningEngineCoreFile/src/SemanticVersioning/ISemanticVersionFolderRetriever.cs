/*
 * Contract returning the project's semantic-version folder paths as a read-only collection in
 * version order.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    public interface ISemanticVersionFolderRetriever
    {
        IReadOnlyCollection<string> GetSemanticVersionFolderPathsInVersionOrder(
            ProjectFileSystemInfo projectFileSystemInfo);
    }
}
