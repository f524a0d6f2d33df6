using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using ZalriLio.Legacy.ProgressTasks;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The model of the engine: the servers, their databases and the objects named on servers
    /// that are not in the model. Each stage runs on the servers in their collection's order.
    /// </summary>
    internal class Network : AbstractDependencyLoader, INetwork, IDependencyFixer, IUnresolvedObjectStoreProvider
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

        #region IDependencyLoader
        public override DependencyLoadStatus LoadStatus
        {
            get { return CombineLoadStatus(m_Servers); }
        }

        public override void LoadObjects(LoadBehaviour behaviour)
        {
            lock (m_Lock)
            {
                OnObjectLoadingStarted();
                try
                {
                    ForEachServer(server => server.LoadObjects(behaviour));
                }
                catch (Exception e)
                {
                    OnObjectLoadingFailed(e);
                    throw;
                }
                OnObjectLoadingFinished();
            }
        }

        public override void ResolveStandardDependencies(LoadBehaviour behaviour)
        {
            lock (m_Lock)
            {
                OnStandardResolutionStarted();
                try
                {
                    ForEachServer(server => server.ResolveStandardDependencies(behaviour));
                }
                catch (Exception e)
                {
                    OnStandardResolutionFailed(e);
                    throw;
                }
                OnStandardResolutionFinished();
            }
        }

        public override void ResolveParsedDependencies(LoadBehaviour behaviour)
        {
            lock (m_Lock)
            {
                OnParsedResolutionStarted();
                try
                {
                    ForEachServer(server => server.ResolveParsedDependencies(behaviour));
                }
                catch (Exception e)
                {
                    OnParsedResolutionFailed(e);
                    throw;
                }
                OnParsedResolutionFinished();
            }
        }

        public override void ClearDependencies()
        {
            lock (m_Lock)
            {
                foreach (IServer server in new ArrayList(m_Servers))
                {
                    server.ClearDependencies();
                }
            }
        }

        /// <summary>
        /// Writes the network's XML (its unresolved objects), the number of servers, then each
        /// server in the collection's order.
        /// </summary>
        public override void Save(Stream target)
        {
            ArrayList servers = new ArrayList(m_Servers);
            BinaryWriter binaryWriter = new BinaryWriter(target, Encoding.Unicode);
            WriteXml(binaryWriter, writer =>
            {
                writer.WriteStartElement(ELEMENT_NETWORK);
                m_UnresolvedStore.ToXml(writer);
                writer.WriteEndElement();
            });
            binaryWriter.Write(servers.Count);
            binaryWriter.Flush();

            foreach (IServer server in servers)
            {
                server.Save(target);
            }
        }
        #endregion IDependencyLoader

        #region IDatabaseObjectWrapperRetriever
        public IDatabaseObjectWrapper GetObjectByDependencyViewerID(long id)
        {
            IDatabaseObjectWrapper result = m_UnresolvedStore.GetObjectByDependencyViewerID(id);
            foreach (IServer server in new ArrayList(m_Servers))
            {
                if (result != null)
                    break;
                result = server.GetObjectByDependencyViewerID(id);
            }
            return result;
        }
        #endregion IDatabaseObjectWrapperRetriever

        #region IDependencyRetriever
        public IDependency GetDependencyByDependencyViewerID(long id)
        {
            IDependency result = null;
            foreach (IServer server in new ArrayList(m_Servers))
            {
                if (result != null)
                    break;
                result = server.GetDependencyByDependencyViewerID(id);
            }
            return result;
        }
        #endregion IDependencyRetriever

        #region IDependencyFixer
        public void FixupDependencies()
        {
            foreach (IServer server in new ArrayList(m_Servers))
            {
                (server as IDependencyFixer).FixupDependencies();
            }
        }
        #endregion IDependencyFixer

        #region IUnresolvedObjectStoreProvider
        public IUnresolvedObjectStore GetUnresolvedObjectStore()
        {
            return m_UnresolvedStore;
        }
        #endregion IUnresolvedObjectStoreProvider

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

        /// <summary>
        /// The lowest status of the members; where members differ, an "All..." status becomes the
        /// "Some..." status above it. For example, one database with all objects loaded and one not
        /// loaded give SomeObjectsLoaded. An empty collection is NotLoaded.
        /// </summary>
        internal static DependencyLoadStatus CombineLoadStatus(ICollection loaders)
        {
            DependencyLoadStatus lowest = DependencyLoadStatus.AllParsedDependenciesResolved;
            DependencyLoadStatus highest = DependencyLoadStatus.NotLoaded;
            foreach (IDependencyLoader loader in new ArrayList(loaders))
            {
                DependencyLoadStatus status = loader.LoadStatus;
                lowest = status < lowest ? status : lowest;
                highest = status > highest ? status : highest;
            }
            if (lowest > highest)
                return DependencyLoadStatus.NotLoaded;
            // The "Some..." members sit at odd positions, just above the state they start from.
            return (lowest == highest || (int)lowest % 2 == 1) ? lowest : lowest + 1;
        }

        /// <summary>
        /// Writes an XML block as one length-prefixed string, so a reader takes exactly its bytes
        /// from the stream.
        /// </summary>
        internal static void WriteXml(BinaryWriter binaryWriter, Action<XmlWriter> write)
        {
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                write(writer);
            }
            binaryWriter.Write(text.ToString());
        }

        internal static XmlReader ReadXml(BinaryReader binReader)
        {
            return new XmlTextReader(new StringReader(binReader.ReadString())) { DtdProcessing = DtdProcessing.Prohibit };
        }

        /// <summary>
        /// Runs a stage on each server, relaying its status scaled to the server's share of the
        /// whole; the first failure ends the stage.
        /// </summary>
        private void ForEachServer(Action<IServer> stage)
        {
            ArrayList servers = new ArrayList(m_Servers);
            for (int i = 0; i < servers.Count; i++)
            {
                IServer server = (IServer)servers[i];
                int done = i;
                StatusEventHandler status = (sender, args) => OnStatus(args.Message, (done * 100 + args.Percentage) / servers.Count);
                server.Status += status;
                try
                {
                    stage(server);
                }
                finally
                {
                    server.Status -= status;
                }
            }
        }
    }
}
