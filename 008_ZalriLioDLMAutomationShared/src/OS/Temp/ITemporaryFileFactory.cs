/*
 * Creates temporary file handles. Both the extension and whether the file is created are optional.
 */
namespace ZalriLio.DLMAutomation.Shared.OS.Temp
{
    public interface ITemporaryFileFactory
    {
        ITemporaryFile CreateFileWithExtension(string fileExtension = null, bool createFile = true);
    }
}
