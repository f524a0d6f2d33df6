/*
 * Describes a SQL Server instance: its name, version, connection properties and Databases
 * collection. It shares ID-based lookup and staged loading with INetwork and IDatabase, and can
 * create databases from connection properties or find one by name.
 */
#region
using System;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Util;

#endregion

namespace ZalriLio.DependencyViewer.Engine
{
    public interface IServer : 
        IComparable,
        IDatabaseObjectWrapperRetriever, 
        IDependencyLoader,
        IDependencyRetriever
    {
        /// <summary>
        /// a common name for this instance
        /// </summary>
        string Name { get; }
        ConnectionProperties ConnectionProperties { [DoNotCaptureVariables] get; }
        SqlServerVersion Version { get; }
        Databases Databases { get; }
        IDatabase CreateDatabase(ConnectionProperties conn);
        IDatabase CreateAndAddDatabase(ConnectionProperties conn);
        IDatabase GetDatabase(string name);
    }
}
