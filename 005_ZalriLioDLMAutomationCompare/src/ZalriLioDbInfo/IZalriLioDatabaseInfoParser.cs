/*
 * Contract that builds database info from a scripts folder path, with a log callback.
 */
namespace ZalriLio.DLMAutomation.Compare.ZalriLioDbInfo
{
    public interface IZalriLioDatabaseInfoParser
    {
        ZalriLioDatabaseInfo CreateFromScriptsFolder (string scriptsFolderPath, System.Action<string> logAction);
    }
}
