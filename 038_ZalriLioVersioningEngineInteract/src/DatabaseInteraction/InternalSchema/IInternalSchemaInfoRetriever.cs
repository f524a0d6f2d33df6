using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.InternalSchema
{
    /// <summary>
    /// Tells where the migration log, its view and the schema snapshot live for a project.
    /// </summary>
    public interface IInternalSchemaInfoRetriever
    {
        InternalSchemaInfo GetInternalSchemaInfo(DatabaseProjectSettings settings);
    }
}
