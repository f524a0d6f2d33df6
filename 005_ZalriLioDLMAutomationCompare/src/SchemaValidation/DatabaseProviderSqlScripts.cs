/*
 * SQL text constants for creating and configuring a database; the names ending in FormatString
 * take a database name or collation as placeholder {0}.
 */
namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    internal static class DatabaseProviderSqlScripts
    {
        public const string EnableClrSql = @"sp_configure 'clr enabled', 1;";

        public const string SetTrustworthyOnSqlFormatString = @"ALTER DATABASE [{0}] SET TRUSTWORTHY ON";

        /// <summary>
        /// Change tracking is switched on, with auto-cleanup off, only when the server's EditionID
        /// equals the value in the check.
        /// </summary>
        public const string EnableChangeTrackingSqlFormatString =
            "\r\nIF (CAST(SERVERPROPERTY('EditionID') AS BIGINT) = -1592396055) BEGIN\r\n\tALTER DATABASE [{0}] SET CHANGE_TRACKING = ON (AUTO_CLEANUP = OFF)\r\nEND\r\n";

        public const string CreateDatabaseSqlFormatString = @"CREATE DATABASE [{0}]";

        public const string ReconfigureSql = "RECONFIGURE";
        public const string CollateSqlFormatString = " COLLATE {0}";
    }
}
