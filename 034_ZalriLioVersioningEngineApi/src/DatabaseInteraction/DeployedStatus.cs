/*
 * Enumerates three deployment states: not deployed, deployed, or imported.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public enum DeployedStatus
    {
        NotDeployed,
        Deployed,
        Imported
    }
}
