/*
 * Supplies app settings from the given assembly's own configuration file rather than the host
 * process's file. Each GetConfiguration call opens the file again, so nothing is cached and edits
 * show on the next call. The nested wrapper exposes only the app settings collection.
 */
using System.Configuration;
using System.Reflection;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    /// <summary>
    /// Reads the configuration file beside the given assembly, "&lt;assembly&gt;.dll.config". A
    /// missing file gives empty app settings.
    /// </summary>
    public sealed class DefaultConfigurationManager : IConfigurationManager
    {
        private readonly Assembly _assembly;

        public DefaultConfigurationManager(Assembly assembly)
        {
            Guard.ArgumentNotNull(assembly, nameof(assembly));

            _assembly = assembly;
        }

        public IConfiguration GetConfiguration()
        {
            // OpenExeConfiguration with a file path loads that path with ".config" appended.
            return new AssemblyConfiguration(ConfigurationManager.OpenExeConfiguration(_assembly.Location));
        }

        private sealed class AssemblyConfiguration : IConfiguration
        {
            private readonly Configuration _configuration;

            public AssemblyConfiguration(Configuration configuration)
            {
                _configuration = configuration;
            }

            public KeyValueConfigurationCollection AppSettings => _configuration.AppSettings.Settings;
        }
    }
}
