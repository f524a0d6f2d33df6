/*
 * Contract for writing the contents of any build artifact into a given folder path.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder
{
    internal interface IBuildArtifactToFolderExporter
    {
        void Export (IBuildArtifact buildArtifact, string folderPath);
    }
}
