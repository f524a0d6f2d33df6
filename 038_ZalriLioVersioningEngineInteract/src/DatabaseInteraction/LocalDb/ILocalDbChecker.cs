namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.LocalDb
{
    public interface ILocalDbChecker
    {
        /// <summary>
        /// True when the server runs on this machine: ".", "(local)", "localhost" or this machine's
        /// name, with or without an instance name, or a LocalDB instance.
        /// </summary>
        bool IsLocalInstance(string databaseServer);

        /// <summary>
        /// True when the server name is a LocalDB instance, such as (localdb)\MSSQLLocalDB.
        /// </summary>
        bool IsSqlLocalDb(string databaseServer);
    }
}
