using System.Data.SqlClient;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection
{
    internal sealed class ConnectionStringParser : IConnectionStringParser
    {
        /// <summary>
        /// Reads every spelling SqlClient accepts (Server, Data Source, Database, Initial Catalog,
        /// ...); a key the string lacks gives an empty value.
        /// </summary>
        public ConnectionStringProperties ParseConnectionString(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            return new ConnectionStringProperties(builder.DataSource, builder.InitialCatalog);
        }
    }
}
