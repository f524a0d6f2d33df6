namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    /// <summary>
    /// Default backup, data and log paths, stored as given without validation.
    /// </summary>
    public sealed class DatabasePaths
    {
        public DatabasePaths(string defaultBackupPath, string defaultDataPath, string defaultLogPath)
        {
            DefaultBackupPath = defaultBackupPath;
            DefaultDataPath = defaultDataPath;
            DefaultLogPath = defaultLogPath;
        }

        /// <summary>
        /// No paths, for targets such as Azure SQL Database that have none.
        /// </summary>
        public static DatabasePaths EmptyPaths { get; } = new DatabasePaths(string.Empty, string.Empty, string.Empty);

        public string DefaultBackupPath { get; }

        public string DefaultDataPath { get; }

        public string DefaultLogPath { get; }
    }
}
