/*
 * Exposes a configuration's application settings collection behind an interface.
 */
using System.Configuration;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    public interface IConfiguration
    {
        KeyValueConfigurationCollection AppSettings { get; }
    }
}
