/*
 * Contract for producing a database release artifact from a database build artifact and a database
 * connection.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    public interface IZalrilioDatabaseReleaseArtifactGenerator
    {
        ZalrilioDatabaseReleaseArtifact GenerateReleaseArtifact (
            ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact, DatabaseConnection databaseConnection);
    }
}
