/*
 * Reads feature switches from environment variables. The only flag is on by default and can be
 * turned off by setting its variable to "false".
 */
using System;
using ZalriLio.Shared.OSAbstractions.Environment;

namespace ZalriLio.DLMAutomation.Shared.Features
{
    internal class FeatureFlags : IFeatureFlags
    {
        private readonly IEnvironment _environment;

        public FeatureFlags(IEnvironment environment)
        {
            _environment = environment;
        }

        private const string DetectZalrilioDatabaseProjectsEnvVar = "RG_DetectZalrilioDatabaseProjects";

        public bool DetectZalrilioDatabaseProjects()
        {
            var envVarValue = _environment.GetEnvironmentVariable(DetectZalrilioDatabaseProjectsEnvVar);
            // An unset variable leaves the feature enabled.
            if (envVarValue == null)
            {
                return true;
            }

            // Only "false", in any letter case, disables the flag. "FALSE" gives false, while "0",
            // "no" or an empty value still give true.
            return !envVarValue.Equals("false", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
