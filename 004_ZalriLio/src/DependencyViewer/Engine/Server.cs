using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// A SQL Server instance in the model: its connection properties, its databases and the
    /// objects named in databases of this server that are not in the model.
    /// </summary>
    internal class Server : CompositeDependencyLoader, IServer, IDependencyFixer, IUnresolvedObjectStoreProvider
    {
        private const string ELEMENT_SERVER = "Server";

        [DoNotCapture]
        private readonly ConnectionProperties m_Conn;
        private readonly Databases m_Databases;
        private readonly ServerUnresolvedObjectStore m_UnresolvedStore;
        private bool m_Disposed;

        /// <summary>
        /// The server's details (case sensitivity, version) are read from the live server when
        /// the connection properties do not know them yet.
        /// </summary>
        [DoNotCaptureVariables]
        internal Server(DependencyViewerEngine owner, ConnectionProperties conn)
            : base(owner)
        {
            if (conn == null)
                throw new ArgumentNullException("conn");

            if (conn.IsCaseSensitiveInstance == TriState.Unknown)
                conn.RetrieveServerDetails();

            m_Conn = conn;
            m_Databases = new Databases(conn.IsCaseSensitiveInstance == TriState.True);
            m_UnresolvedStore = new ServerUnresolvedObjectStore(this);
        }

        /// <summary>
        /// Reads what Save wrote: the server's XML, the number of databases, then each database.
        /// </summary>
        [DoNotCaptureVariables]
        internal Server(DependencyViewerEngine owner, Stream input)
            : base(owner)
        {
            BinaryReader binReader = new BinaryReader(input, Encoding.Unicode);
            using (XmlReader xmlReader = ReadXml(binReader))
            {
                xmlReader.ReadStartElement(ELEMENT_SERVER);
                m_Conn = new ConnectionProperties(xmlReader);
                m_UnresolvedStore = new ServerUnresolvedObjectStore(this, xmlReader);
                xmlReader.ReadEndElement();
            }

            m_Databases = new Databases(m_Conn.IsCaseSensitiveInstance == TriState.True);
            int count = binReader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                m_Databases.AddDatabase(new DefaultDatabase(owner, this, input));
            }
        }

        #region IServer
        public string Name
        {
            get { return m_Conn.Server; }
        }

        public ConnectionProperties ConnectionProperties
        {
            [DoNotCaptureVariables]
            get { return m_Conn; }
        }

        public SqlServerVersion Version
        {
            get { return m_Conn.ServerVersion; }
        }

        public Databases Databases
        {
            get { return m_Databases; }
        }

        [DoNotCaptureVariables]
        public IDatabase CreateDatabase(ConnectionProperties conn)
        {
            DefaultDatabase database = (DefaultDatabase)Owner.CreateDatabase(conn);
            database.SetServer(this);
            return database;
        }

        [DoNotCaptureVariables]
        public IDatabase CreateAndAddDatabase(ConnectionProperties conn)
        {
            IDatabase database = CreateDatabase(conn);
            m_Databases.AddDatabase(database);
            return database;
        }

        public IDatabase GetDatabase(string name)
        {
            return m_Databases[name];
        }
        #endregion IServer

        #region IComparable
        public int CompareTo(object obj)
        {
            // As with databases, the other object must be a Server.
            return Name.CompareTo((obj as Server).Name);
        }
        #endregion IComparable

        protected override ICollection Members
        {
            get { return m_Databases; }
        }

        protected override AbstractUnresolvedObjectStore UnresolvedStore
        {
            get { return m_UnresolvedStore; }
        }

        #region IDependencyLoader
        /// <summary>
        /// Writes the server's XML (connection properties and unresolved objects), the number of
        /// databases, then each database in the collection's order.
        /// </summary>
        public override void Save(Stream target)
        {
            SaveWithMembers(target, writer =>
            {
                writer.WriteStartElement(ELEMENT_SERVER);
                m_Conn.ToXml(writer);
                m_UnresolvedStore.ToXml(writer);
                writer.WriteEndElement();
            });
        }
        #endregion IDependencyLoader

        /// <summary>
        /// Resolves a name with a database part against that database of this server: the objects
        /// of that owner and name (of any owner when the name has none), or the database's
        /// unresolved object when none match; a database not in the model gives an unresolved
        /// object of this server.
        /// </summary>
        internal ICollection ResolveObject(IDatabaseObjectWrapper source, DatabaseObjectName name)
        {
            IDatabase database = name.Database == null ? null : GetDatabase(name.Database);
            if (database == null)
            {
                return new ArrayList { m_UnresolvedStore.GetUnresolvedObject(name) };
            }

            ICollection matches = name.Owner == null ? (ICollection)database.DatabaseObjects[name.Name] : database.DatabaseObjects[name.Owner, name.Name];
            if (matches.Count == 0)
            {
                matches = new ArrayList { ((IUnresolvedObjectStoreProvider)database).GetUnresolvedObjectStore().GetUnresolvedObject(name) };
            }
            return matches;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !m_Disposed)
            {
                m_Disposed = true;
                m_Databases.ClearAndDisposeOfMembers();
            }
        }
    }
}
