/*
 * Chooses whether transactions are handled automatically or in a custom way.
 */
namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public enum TransactionHandlingMode
    {
        Auto,
        Custom
    }
}
