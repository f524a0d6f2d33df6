/*
 * Contract for laying out a database build artifact's files beneath a target folder, implemented
 * by ZalrilioDatabaseBuildArtifactExporter.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder
{
    internal interface IZalrilioDatabaseBuildArtifactExporter
    {
        void ExportToFolder (ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact, string folderPath);
    }
}
