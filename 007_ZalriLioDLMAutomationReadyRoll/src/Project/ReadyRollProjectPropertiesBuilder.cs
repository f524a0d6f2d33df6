/*
 * Immutable builder for the MSBuild global properties used when loading a ReadyRoll project. Each
 * With method returns a new builder that holds a copied dictionary plus one key, so existing
 * instances are never modified. Build adds ReadyRollTargetsPath from the locator on every call and
 * returns a fresh dictionary.
 */
using System.Collections.Generic;

namespace ZalriLio.DLMAutomation.ReadyRoll.Project
{
    /// <summary>
    /// Builds up project properties for a ReadyRoll database project, which can then be used from a project or used to build up parameters for programmatic builds 
    /// </summary>
    public class ReadyRollProjectPropertiesBuilder
    {
        /// <summary>
        /// Starts with no properties; only Build adds the targets path.
        /// </summary>
        public ReadyRollProjectPropertiesBuilder(IReadyRollLocator readyRollLocator) : this(readyRollLocator, new Dictionary<string, string>())
        {
        }

        private ReadyRollProjectPropertiesBuilder(IReadyRollLocator readyRollLocator, IDictionary<string, string> properties)
        {
            _readyRollLocator = readyRollLocator;
            _properties = properties;
        }

        public ReadyRollProjectPropertiesBuilder WithShadowName(string databaseName)
        {
            return SetProperty("ShadowDatabase", databaseName);
        }

        public ReadyRollProjectPropertiesBuilder WithShadowServer(string serverName)
        {
            return SetProperty("ShadowServer", serverName);
        }

        public ReadyRollProjectPropertiesBuilder WithShadowUserName(string userName)
        {
            return SetProperty("ShadowUserName", userName);
        }

        public ReadyRollProjectPropertiesBuilder WithShadowPassword(string password)
        {
            return SetProperty("ShadowPassword", password);
        }

        public ReadyRollProjectPropertiesBuilder WithBackupShadowDatabase(bool backupShadowDatabase)
        {
            // bool.ToString gives "True" or "False".
            return SetProperty("BuildOptionBackupShadowDatabase", backupShadowDatabase.ToString());
        }

        public ReadyRollProjectPropertiesBuilder WithBuildArtifacts()
        {
            return SetProperty("GenerateSqlPackage", "True");
        }

        public IDictionary<string, string> Build()
        {
            // The locator is queried on each Build call. Example: WithShadowName("S").Build()
            // yields ShadowDatabase=S plus ReadyRollTargetsPath. The outer copy lets callers
            // change the result without affecting this builder.
            return new Dictionary<string, string>(SetProperty("ReadyRollTargetsPath", _readyRollLocator.LocateReadyRollTargets())._properties);
        }

        /// <summary>
        /// The indexer replaces an existing key, so setting ShadowServer twice keeps the last
        /// value. The current builder is left untouched.
        /// </summary>
        private ReadyRollProjectPropertiesBuilder SetProperty(string key, string value)
        {
            var newProperties = new Dictionary<string, string>(_properties)
            {
                [key] = value
            };

            return new ReadyRollProjectPropertiesBuilder(_readyRollLocator, newProperties);
        }

        private readonly IReadyRollLocator _readyRollLocator;
        private readonly IDictionary<string, string> _properties;
    }
}
