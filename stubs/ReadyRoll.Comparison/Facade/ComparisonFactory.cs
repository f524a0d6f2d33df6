// Stand-in for the comparison facade's factories (ReadyRoll.Comparison.Facade): new databases,
// comparisons, data comparisons, table mappings, SQL providers and connection instructions.

namespace ReadyRoll.Comparison.Facade
{
    public static class ComparisonFactory
    {
        public static IDatabase CreateDatabase() => new Database();

        public static IComparison CreateComparison() => new Comparison();

        public static IDataComparison CreateDataComparison() => new DataComparison();

        public static ITableMappings CreateTableMappings(IDatabase database1, IDatabase database2) => new TableMappings(database1, database2);

        public static ITableMappings CreateTableMappings() => new TableMappings();

        public static IFolderDataSource CreateFolderDataSource(string path) => new FolderDataSource(path);

        public static ISqlProvider CreateSqlProvider() => new SqlProvider();

        public static IScriptDatabaseInformation CreateScriptDatabaseInformation() => new ScriptDatabaseInformation();
    }

    public static class ConnectionPropertiesFactory
    {
        public static ILiveConnectionInstructions CreateLiveConnectionInstructions(string connectionString, string password = null)
        {
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
            if (password != null)
                builder.Password = password;
            return new LiveConnectionInstructions { ConnectionString = builder.ConnectionString, DatabaseName = builder.InitialCatalog };
        }

        private sealed class LiveConnectionInstructions : ILiveConnectionInstructions
        {
            public string ConnectionString { get; set; }

            public string DatabaseName { get; set; }
        }
    }
}

namespace ReadyRoll.Comparison
{
    public interface ILiveConnectionInstructions
    {
        string ConnectionString { get; }

        string DatabaseName { get; }
    }

    /// <summary>A scripts folder to register a database from.</summary>
    public interface IFolderDataSource
    {
        string Path { get; }

        IScriptDatabaseInformation DatabaseInformation { get; }

        /// <summary>Fails when the folder is gone.</summary>
        void RefreshFromPath();
    }

    public sealed class FolderDataSource : IFolderDataSource
    {
        public FolderDataSource(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public IScriptDatabaseInformation DatabaseInformation { get; } = new ScriptDatabaseInformation();

        public void RefreshFromPath()
        {
            if (!System.IO.Directory.Exists(Path))
                throw new System.IO.DirectoryNotFoundException($"The scripts folder {Path} does not exist.");
        }
    }
}
