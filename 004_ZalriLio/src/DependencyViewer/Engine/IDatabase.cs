using System;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    public interface IDatabase : 
        IComparable,
        IDatabaseObjectWrapperRetriever, 
        IDependencyLoader,
        IDependencyRetriever
    {
        /// <summary>
        /// Connection properties used to obtain the object metadata in this database.
        /// </summary>
        ConnectionProperties ConnectionProperties { [DoNotCaptureVariables] get; }
        /// <summary>
        /// Server which contains this database
        /// </summary>
        IServer Server { get; }
        /// <summary>
        /// Name of the database. [A database may or may not be on SQL 2000... thus the subtle interface differences]
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Objects contained in this database.
        /// </summary>
        DatabaseObjects DatabaseObjects { get; }

        /// <summary>
        /// Tri-state because case sensitivity may not yet be known for this database.
        /// </summary>
        ZalriLio.Util.TriState IsCaseSensitive { get; }
    }
}
