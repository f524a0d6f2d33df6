/*
 * Supplies an IConfiguration, through which application settings are read.
 */
namespace ZalriLio.DLMAutomation.Shared.OS
{
    public interface IConfigurationManager
    {
        IConfiguration GetConfiguration();
    }
}
