using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The model of the engine: the servers, their databases and the objects named on servers
    /// that are not in the model. Each stage runs on the servers in their collection's order.
    /// </summary>
    internal class Network : CompositeDependencyLoader, INetwork, IDependencyFixer, IUnresolvedObjectStoreProvider
    {
        private const string ELEMENT_NETWORK = "Network";

        private readonly Servers m_Servers = new Servers();
        private readonly NetworkUnresolvedObjectStore m_UnresolvedStore;
        private bool m_Disposed;

        internal Network(DependencyViewerEngine owner)
            : base(owner)
        {
            m_UnresolvedStore = new NetworkUnresolvedObjectStore(this);
        }

        /// <summary>
        /// Reads what Save wrote: the network's XML, the number of servers, then each server.
        /// </summary>
        internal Network(DependencyViewerEngine owner, Stream input)
            : base(owner)
        {
            BinaryReader binReader = new BinaryReader(input, Encoding.Unicode);
            using (XmlReader xmlReader = ReadXml(binReader))
            {
                xmlReader.ReadStartElement(ELEMENT_NETWORK);
                m_UnresolvedStore = new NetworkUnresolvedObjectStore(this, xmlReader);
                xmlReader.ReadEndElement();
            }

            int count = binReader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                m_Servers.AddServer(new Server(owner, input));
            }
        }

        #region INetwork
        public Servers Servers
        {
            get { return m_Servers; }
        }

        public IServer CreateServer(ConnectionProperties conn)
        {
            return new Server(Owner, conn);
        }

        public IServer CreateAndAddServer(ConnectionProperties conn)
        {
            IServer server = CreateServer(conn);
            m_Servers.AddServer(server);
            return server;
        }
        #endregion INetwork

        protected override ICollection Members
        {
            get { return m_Servers; }
        }

        protected override AbstractUnresolvedObjectStore UnresolvedStore
        {
            get { return m_UnresolvedStore; }
        }

        #region IDependencyLoader
        /// <summary>
        /// Writes the network's XML (its unresolved objects), the number of servers, then each
        /// server in the collection's order.
        /// </summary>
        public override void Save(Stream target)
        {
            SaveWithMembers(target, writer =>
            {
                writer.WriteStartElement(ELEMENT_NETWORK);
                m_UnresolvedStore.ToXml(writer);
                writer.WriteEndElement();
            });
        }
        #endregion IDependencyLoader

        /// <summary>
        /// Resolves a four-part name: on its server when that server is in the model (a name with
        /// no server part means the source's server), otherwise to an unresolved object here.
        /// </summary>
        internal ICollection ResolveObject(IDatabaseObjectWrapper source, DatabaseObjectName name)
        {
            Server server = m_Servers[name.Server ?? source.ServerName] as Server;
            if (server != null)
            {
                return server.ResolveObject(source, name);
            }
            return new ArrayList { m_UnresolvedStore.GetUnresolvedObject(name) };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !m_Disposed)
            {
                m_Disposed = true;
                m_Servers.ClearAndDisposeOfMembers();
            }
        }
    }
}
