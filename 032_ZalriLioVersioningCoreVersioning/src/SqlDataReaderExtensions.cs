/*
 * Adds column-name overloads to SqlDataReader for GUID, string, date-time, 32-bit integer and byte
 * values. Each one resolves the name to an ordinal with GetOrdinal and then calls the typed getter
 * for that ordinal.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal static class SqlDataReaderExtensions
    {
        public static Guid GetGuid(this SqlDataReader sqlDataReader, string columnName)
        {
            // GetOrdinal throws IndexOutOfRangeException when no column has this name, so a
            // misspelled column name fails here.
            var ordinalPosition = sqlDataReader.GetOrdinal(columnName);
            // The typed getters throw on a NULL column value instead of returning a default.
            return sqlDataReader.GetGuid(ordinalPosition);
        }

        public static string GetString(this SqlDataReader sqlDataReader, string columnName)
        {
            var ordinalPosition = sqlDataReader.GetOrdinal(columnName);
            return sqlDataReader.GetString(ordinalPosition);
        }

        public static DateTime GetDateTime(this SqlDataReader sqlDataReader, string columnName)
        {
            var ordinalPosition = sqlDataReader.GetOrdinal(columnName);
            return sqlDataReader.GetDateTime(ordinalPosition);
        }

        public static int GetInt32(this SqlDataReader sqlDataReader, string columnName)
        {
            var ordinalPosition = sqlDataReader.GetOrdinal(columnName);
            return sqlDataReader.GetInt32(ordinalPosition);
        }

        public static byte GetByte(this SqlDataReader sqlDataReader, string columnName)
        {
            var ordinalPosition = sqlDataReader.GetOrdinal(columnName);
            return sqlDataReader.GetByte(ordinalPosition);
        }
    }
}
