/*
 * Opens database connections from a connection string, optionally passing messages from the
 * connection to a callback.
 */
using System;
using System.Data;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    public interface IDbConnectionFactory
    {
        IDbConnection OpenConnection(string connectionString, Action<string> onInfoMessageAction);
        IDbConnection OpenConnection(string connectionString);
    }
}
