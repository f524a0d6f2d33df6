/*
 * Declares how a script message generator is obtained for a given set of project settings.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.Logging
{
    public interface IScriptMessageGeneratorFactory
    {
        IScriptMessageGenerator GetScriptMessageGenerator(DatabaseProjectSettings settings);
    }
}
