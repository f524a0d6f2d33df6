namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.LocalDb
{
    public interface ILocalDbChecker
    {
        /// <summary>
        /// True when the server name is a LocalDB instance, such as (localdb)\MSSQLLocalDB.
        /// </summary>
        bool IsLocalInstance(string databaseServer);
    }
}
