using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    /// <summary>
    /// An empty database to deploy a project to: the given database (cleaned), a new one on the
    /// given server, or one on LocalDB, in the server's default collation.
    /// </summary>
    internal class TemporaryDatabaseProvider : ITemporaryDatabaseProvider
    {
        private readonly IEmptyDatabaseProvider _emptyDatabaseProvider;

        public TemporaryDatabaseProvider(IEmptyDatabaseProvider emptyDatabaseProvider)
        {
            Guard.ArgumentNotNull(emptyDatabaseProvider, nameof(emptyDatabaseProvider));

            _emptyDatabaseProvider = emptyDatabaseProvider;
        }

        public IDatabase GetDatabase(IProjectPath project, CreateDatabaseParameters createDatabaseParameters)
        {
            return _emptyDatabaseProvider.GetEmptyDatabase(createDatabaseParameters, null);
        }

        public IDatabase GetDatabase(IProject project, CreateDatabaseParameters createDatabaseParameters)
        {
            return _emptyDatabaseProvider.GetEmptyDatabase(createDatabaseParameters, null);
        }
    }
}
