/*
 * Release export formats: default, plain folder, or zip archive.
 */
namespace ZalriLio.DLMAutomation.Compare.Import
{
    public enum OutputFormat
    {
        Default,
        Folder,
        Zip
    }
}
