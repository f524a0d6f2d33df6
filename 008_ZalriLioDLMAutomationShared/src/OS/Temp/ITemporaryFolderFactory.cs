/*
 * Creates a new temporary folder handle, which the caller must dispose.
 */
namespace ZalriLio.DLMAutomation.Shared.OS.Temp
{
    public interface ITemporaryFolderFactory
    {
        ITemporaryFolder CreateFolder();
    }
}
