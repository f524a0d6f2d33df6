/*
 * Picks the message generator for a project. It returns the TeamCityScriptMessageGenerator wrapper
 * when TEAMCITY_VERSION is set and messages are not suppressed, and the plain generator otherwise.
 * Both instances are created once in the constructor and reused on every call.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging
{
    internal sealed class ScriptMessageGeneratorFactory : IScriptMessageGeneratorFactory
    {
        private readonly IScriptMessageGenerator _teamCityScriptMessageGenerator;
        private readonly IScriptMessageGenerator _scriptMessageGenerator;

        public ScriptMessageGeneratorFactory(IScriptMessageGenerator scriptMessageGenerator)
        {
            _scriptMessageGenerator = scriptMessageGenerator;
            _teamCityScriptMessageGenerator = new TeamCityScriptMessageGenerator(scriptMessageGenerator);
        }

        public IScriptMessageGenerator GetScriptMessageGenerator(DatabaseProjectSettings settings)
        {
            return BuildTeamCityMessage(settings) ? _teamCityScriptMessageGenerator : _scriptMessageGenerator;
        }

        /// <summary>
        /// A null or empty TEAMCITY_VERSION selects the plain generator, and
        /// SuppressTeamCityMessages overrides a non-empty value.
        /// </summary>
        private static bool BuildTeamCityMessage(DatabaseProjectSettings settings) => !string.IsNullOrEmpty(settings.TEAMCITY_VERSION) && !settings.SuppressTeamCityMessages;
    }
}
