/*
 * Contract for importing a release artifact from a folder, with its original path passed in as
 * well.
 */
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    public interface IZalrilioDatabaseReleaseArtifactImporter
    {
        ZalrilioDatabaseReleaseArtifact Import (string folderPath, string originalPath);
    }
}
