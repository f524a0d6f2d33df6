namespace ZalriLio.Shared.SQL.Server
{
    /// <summary>
    /// One database of a server and its state.
    /// </summary>
    public class SQLDatabase
    {
        public SQLDatabase(string databaseName, SQLDatabaseStatus status)
        {
            DatabaseName = databaseName;
            Status = status;
        }

        public string DatabaseName { get; private set; }

        public SQLDatabaseStatus Status { get; private set; }

        /// <summary>
        /// Maps sys.databases.state (0 online, 1 restoring, 2 recovering, 3 recovery pending,
        /// 4 suspect, 5 emergency, 6 offline) to the status flags.
        /// </summary>
        internal static SQLDatabaseStatus StatusFromState(byte state)
        {
            switch (state)
            {
                case 1: return SQLDatabaseStatus.Restoring;
                case 2: return SQLDatabaseStatus.Recovering;
                case 3: return SQLDatabaseStatus.RecoveryPending;
                case 4: return SQLDatabaseStatus.Suspect;
                case 5: return SQLDatabaseStatus.Emergency;
                case 6: return SQLDatabaseStatus.Offline;
                default: return SQLDatabaseStatus.Normal;
            }
        }

        public override string ToString()
        {
            return DatabaseName;
        }
    }
}
