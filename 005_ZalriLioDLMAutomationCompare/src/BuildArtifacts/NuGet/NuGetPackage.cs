/*
 * Holds the bytes of a built NuGet package produced in memory.
 */
namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet
{
    public class NuGetPackage
    {
        public NuGetPackage(byte[] contents)
        {
            Contents = contents;
        }

        public byte[] Contents { get; }
    }
}
