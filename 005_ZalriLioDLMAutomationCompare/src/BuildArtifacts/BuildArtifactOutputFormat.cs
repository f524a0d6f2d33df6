/*
 * Lists the two package formats a build artifact export can produce.
 */
namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts
{
    public enum BuildArtifactOutputFormat
    {
        NuGet,
        Zip
    }
}
