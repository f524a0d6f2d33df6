/*
 * Contract to read a database release from a folder, along with a description of the original
 * path.
 */
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    public interface IDatabaseReleaseImporter
    {
        DatabaseRelease ImportFromFolder (string path, string originalPathDescription);
    }
}
