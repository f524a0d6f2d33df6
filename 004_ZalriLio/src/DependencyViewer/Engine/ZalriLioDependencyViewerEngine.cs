using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.IO;
using System.Text;
using System.Xml;

using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine;

using ZalriLio.Util;


namespace ZalriLio.DependencyViewer.Engine {
	/// <summary>Represents the collection of servers in the <see cref="DependencyViewerEngine"/>.</summary>
    /// <remarks>
    /// Contains a collection of <see cref="IServer" />s.
    /// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class Servers : IDependencyViewerCollection {
        #region Errors
        private const string ERR_ALREADYEXISTS = "ERR_ALREADYEXISTS";
        #endregion

        #region Resouces
        private static readonly ResourceManager s_Resources = new ResourceManager(typeof(Servers));
        #endregion

        #region Events
        private readonly EventHandlerSet m_EventHandlers = EventHandlerSet.Synchronized(new EventHandlerSet());

        private static readonly object s_ServerAdded = new object();
        private static readonly object s_ServerRemoved = new object();
        private static readonly object s_Cleared = new object();
        #endregion

        #region Fields
        /// <summary>A synchronized store.</summary>
        private readonly IDictionary m_ByName;
        /// <summary>A synchronized store.</summary>
        private readonly ArrayList m_Items;
        /// <summary>The object used to synchronize access.</summary>
        public object SyncRoot { get; } = new object();
        #endregion

        #region Constructors
        internal Servers() {
            m_Items = new ArrayList();
            m_ByName = new Hashtable(StringComparer.InvariantCultureIgnoreCase);
        }
        #endregion

        #region Indexers
        /// <summary>
        /// Retrieve the server at the given position.
        /// </summary>
        public IServer this[int index] {
            get {
                lock (SyncRoot) {
                    return m_Items[index] as Server;
                }
            }
        }

        /// <summary>
        /// Retrieve the server with the given name.
        /// </summary>
        public IServer this[string name] {
            get {
                if (name == null)  throw new ArgumentNullException("name");
                lock (SyncRoot) {
                    return m_ByName[name] as Server;
                }
            }
        }
        #endregion

        #region ICollection
        /// <summary>
        /// Copies the elements of the ICollection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">A unidimensional Array that is the destination of the elements copied from ICollection.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index) {
            lock (SyncRoot) {
                m_Items.CopyTo(array, index);
            }
        }
        #endregion

        #region IDependencyViewerCollection
        /// <summary>
        /// The number of servers in this collection.
        /// </summary>
        public int Count {
            get {
                lock (SyncRoot) {
                    return m_Items.Count;
                }
            }
        }

        /// <summary>
        /// Indicates whether access to the ICollection is synchronized (thread - safe).
        /// </summary>
        public bool IsSynchronized { get { return true ; } }

        /// <summary>
        /// Returns an enumerator that can iterate through the ICollection.
        /// </summary>
        public IEnumerator GetEnumerator() {
            lock (SyncRoot) {
                return m_Items.GetEnumerator();
            }
        }
        #endregion

        #region ServerAdded event
        /// <summary>
        /// Adding a new server to the model.
        /// </summary>
        public event ServerEventHandler ServerAdded {
            add {
                m_EventHandlers.AddHandler(s_ServerAdded, value);
            }
            remove {
                m_EventHandlers.RemoveHandler(s_ServerAdded, value);
            }
        }

        /// <summary>
        /// Removing a server from the model.
        /// </summary>
        public event ServerEventHandler ServerRemoved {
            add {
                m_EventHandlers.AddHandler(s_ServerRemoved, value);
            }
            remove {
                m_EventHandlers.RemoveHandler(s_ServerRemoved, value);
            }
        }

        /// <summary>
        /// Clearing the model.
        /// </summary>
        public event EventHandler Cleared {
            add {
                m_EventHandlers.AddHandler(s_Cleared, value);
            }
            remove {
                m_EventHandlers.RemoveHandler(s_Cleared, value);
            }
        }
        #endregion

        #region Contains()
        public bool Contains(IServer server) {
            if (server == null) throw new ArgumentNullException("server");
            lock (SyncRoot) {
                return Contains(server.Name);
            }
        }

        public bool Contains(string serverName) {
            if (serverName == null) throw new ArgumentNullException("serverName");
            lock (SyncRoot) {
                return m_ByName.Contains(serverName);
            }
        }
        #endregion

        #region AddServer()
        public void AddServer(IServer server) {
            if (server == null) {
                throw new ArgumentNullException("server");
            }

            lock (SyncRoot) {
                if (Contains(server)) {
                    throw new ServerAlreadyExistsException(string.Format(s_Resources.GetString(ERR_ALREADYEXISTS), server.Name), server);
                }

                m_Items.Add(server);
                m_ByName.Add(server.Name, server);

                m_Items.Sort();
            }

            OnServerAdded(server);
        }
        #endregion

        #region RemoveServer()
        public void RemoveServer(IServer server) {

            if (server == null) {
                throw new ArgumentNullException("server");
            }
    
            lock (SyncRoot) {
                if (!Contains(server)) {
                    return;
                }

                // Because we are doing a case insenstive remove we use a for loop and not a foreach loop.
                // Otherwise we get un-synchronized collections
                for (int i = m_Items.Count - 1; i >= 0; --i) {
                    IServer _server = this[i];
                    if (server.Name.ToLower() == _server.Name.ToLower()) {
                        m_Items.RemoveAt(i);
                    }
                }

                m_ByName.Remove(server.Name);
            }

            OnServerRemoved(server);
        }
        #endregion

        #region Clear()
        public void Clear() {
            lock (SyncRoot) {
                for (int i = m_Items.Count - 1; i >= 0; --i) {
                    RemoveServer(m_Items[i] as IServer);
                }
            }
            OnCleared();
        }

        /// <summary>
        /// Closes and releases all cached connections, and clears
        /// the servers, databases and objects associated with those connections.
        /// </summary>
        public void ClearAndDisposeOfMembers()
        {
            lock (SyncRoot)
            {
                for (int i = m_Items.Count - 1; i >= 0; --i)
                {
                    IServer server = m_Items[i] as IServer;

                    RemoveServer(server);

                    server.Dispose();

                }
            }
            OnCleared();
        }

        #endregion

        #region OnXXXXX Methods

        /// <summary>
        /// Fires the ServerAdded event.
        /// </summary>
        /// <param name="server">
        /// An <see cref="IServer"/> that identifies which <see cref="IServer"/> has been added.
        /// </param>
        protected virtual void OnServerAdded(IServer server) {
            m_EventHandlers.Fire(s_ServerAdded, this, new ServerEventArgs(server));
        }

        /// <summary>
        /// Fires the ServerRemoved event.
        /// </summary>
        /// <param name="server">
        /// An <see cref="IServer"/> that identifies which <see cref="IServer"/> has been removed.
        /// </param>
        protected virtual void OnServerRemoved(IServer server) {
            m_EventHandlers.Fire(s_ServerRemoved, this, new ServerEventArgs(server));
        }

        protected virtual void OnCleared() {
            m_EventHandlers.Fire(s_Cleared, this, EventArgs.Empty);
        }
        #endregion
    }

    /// <summary>
    /// Provides an unresolved object store that is
    /// owned by an <see cref="IServer"/>.
    /// </summary>
    internal class ServerUnresolvedObjectStore : AbstractUnresolvedObjectStore
    {
        internal ServerUnresolvedObjectStore(IServer server)
            : base(server, server.ConnectionProperties.IsCaseSensitiveInstance) { }

        internal ServerUnresolvedObjectStore(IServer owner, XmlReader reader)
            : base(owner, reader) { }

        internal IServer Server {
            get { return Owner as IServer; }
        }

        /// <summary>
        /// Retrieve an unresolved object from the underlying store using the IDatabases configured
        /// on the IDependencyLoader.
        /// </summary>
        /// <param name="qualifiedName">
        /// A <see cref="DatabaseObjectName"/> identifying the object in the database.
        /// </param>
        /// <returns>
        /// An <see cref="IDatabaseObjectWrapper"/> pointing at the resolved object in the database,
        /// or an <see cref="UnresolvedDatabaseObject"/> to indicate one wasn't found.
        /// </returns>
        /// <remarks>
        /// Subsequent requests for the same underlying object will return the same
        /// instance of <see cref="IDatabaseObjectWrapper"/>.
        /// </remarks>
        public override IDatabaseObjectWrapper GetUnresolvedObject(DatabaseObjectName qualifiedName)
        {
            lock (m_Lock)
            {
                DatabaseObjectName match = FindMatch(qualifiedName);
                IDatabaseObjectWrapper result;

                if (match == null) {
                    IServer server = Server;
                    match = new DatabaseObjectName(server.Name, qualifiedName.Database, qualifiedName.Owner, qualifiedName.Name, qualifiedName.IsCaseSensitiveReference);

                    result = new UnresolvedDatabaseObject(null, match);

                    m_Names.Add(match);
                    m_NamesToObjects.Add(match, result);
                    m_ObjectsToNames.Add(result, match);
                    m_DependencyViewerIDsToObjects.Add(result.DependencyViewerID, result);
                } else {
                    result = m_NamesToObjects[match] as IDatabaseObjectWrapper;
                }

                return result;
            }
        }
    }

	/// <summary>Strongly-typed resources for the SQL Server version names.</summary>
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class SqlServerVersionResources {
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal SqlServerVersionResources() {
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager {
			get {
				if (resourceMan == null) {
					var manager = new ResourceManager("ZalriLio.DependencyViewer.Engine.SqlServerVersionResources", typeof(SqlServerVersionResources).Assembly);
					resourceMan = manager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture {
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string ERR_INVALIDSQLSERVERVERSION {
			get { return ResourceManager.GetString("ERR_INVALIDSQLSERVERVERSION", resourceCulture); }
		}

		internal static string VERSION_SQL2000 {
			get { return ResourceManager.GetString("VERSION_SQL2000", resourceCulture); }
		}

		internal static string VERSION_SQL2005 {
			get { return ResourceManager.GetString("VERSION_SQL2005", resourceCulture); }
		}

		internal static string VERSION_SQL2008 {
			get { return ResourceManager.GetString("VERSION_SQL2008", resourceCulture); }
		}

		internal static string VERSION_SQL2012 {
			get { return ResourceManager.GetString("VERSION_SQL2012", resourceCulture); }
		}

		internal static string VERSION_SQL2014 {
			get { return ResourceManager.GetString("VERSION_SQL2014", resourceCulture); }
		}

		internal static string VERSION_SQL2016 {
			get { return ResourceManager.GetString("VERSION_SQL2016", resourceCulture); }
		}

		internal static string VERSION_SQL70 {
			get { return ResourceManager.GetString("VERSION_SQL70", resourceCulture); }
		}

		internal static string VERSION_UNKNOWN {
			get { return ResourceManager.GetString("VERSION_UNKNOWN", resourceCulture); }
		}
	}

	/// <summary>Wraps a SQL Compare database for a connection.</summary>
	internal class SqlCompareDatabaseWrapper : IComparable, IDisposable {
		#region Events
		private readonly EventHandlerSet m_EventHandlers = EventHandlerSet.Synchronized(new EventHandlerSet());

		// Maintain a static list of unique field identifiers.  In this way,
		// our events will never return a match when Equals is called by
		// _eventHandlers.
		private static readonly object s_Status = new object();
		#endregion

		/// <summary>
		/// Last accessed time.  We do not use the DateTime structure as
		/// it is two fields.
		/// </summary>
		internal long LastAccessTime { get; private set; } = DateTime.Now.Ticks;

		#region Fields
		[DoNotCapture]
		private readonly ConnectionProperties m_Conn;
		private readonly object m_Lock = new object();

		private bool m_Disposed;
		protected ZalriLio.SQLCompare.Engine.Database m_Database;
		private int m_ReferenceCount;
		private bool m_Registered;
		#endregion

		#region Ctors
		[DoNotCaptureVariables]
		internal SqlCompareDatabaseWrapper(ConnectionProperties conn) {
			m_Conn = conn;
		}

		[DoNotCaptureVariables]
		internal SqlCompareDatabaseWrapper(ConnectionProperties conn, ZalriLio.SQLCompare.Engine.Database database) {
			m_Conn = conn;
			m_Database = database;
			m_Database.Status += m_Database_Status;
			m_Registered = true;
		}
		#endregion

		/// <summary>The <see cref="ConnectionProperties" /> for this database.</summary>
		internal ConnectionProperties ConnectionProperties {
			[DoNotCaptureVariables]
			get { return m_Conn; }
		}

		public TriState IsCaseSensitive { get; protected set; }

		/// <summary>Has this object been registered?  May still return <see langword="true" /> after the caller has called <see cref="Register()" /> so use with locking.</summary>
		internal bool IsRegistered { get { lock (m_Lock) { return m_Registered; } } }

		/// <summary>The SQL Compare database wrapped by this object.</summary>
		internal ZalriLio.SQLCompare.Engine.Database Database { get { lock (m_Lock) { return m_Database; } } }
		internal int ReferenceCount { get { lock (m_Lock) { return m_ReferenceCount; } } }

		#region IComparable Members
		/// <summary>Compare two objects on last access time.</summary>
		public int CompareTo(object obj) {
			return LastAccessTime.CompareTo((obj as SqlCompareDatabaseWrapper).LastAccessTime);
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
        {
			Dispose(true);
		}
		#endregion

		/// <summary>Fired when the status of its <see cref="Database" /> changes.</summary>
		internal event StatusEventHandler Status {
			add { m_EventHandlers.AddHandler(s_Status, value); }
			remove { m_EventHandlers.RemoveHandler(s_Status, value); }
		}

		internal static Options GetCompareOptions(ConnectionProperties connection, TriState isCaseSensitive) {
			Options options = Options.Default.Except( Options.IgnoreFileGroups );
			if (isCaseSensitive == TriState.True) {
					options = options.Plus( Options.CaseSensitiveObjectDefinition );
				}
			
			// Disabling the Fill Factor option because it generates no SQL deployment script so it can't be missed out anyway.
			options = options.Except(Options.IgnoreFillFactor);

			return options;
		}

		/// <summary>Register SQL Compare instance for this database.</summary>
		[DoNotCaptureVariables]
        internal virtual void Register()
        {
            lock (m_Lock)
            {
                if (m_Registered)
                    return;

                if (m_Conn.IsCaseSensitiveInstance == TriState.Unknown) {
                    m_Conn.RetrieveServerDetails();
                }
                m_Database = new ZalriLio.SQLCompare.Engine.Database();
                m_Database.Status = m_Database_Status;
                var connectionProperties = new ZalriLio.SQLCompare.Engine.ConnectionProperties { ServerName = m_Conn.Server, DatabaseName = m_Conn.Database, IntegratedSecurity = m_Conn.UseIntegratedSecurity };
                if (!m_Conn.UseIntegratedSecurity) {
                    connectionProperties.UserName = m_Conn.Username;
                    connectionProperties.Password = m_Conn.Password;
                }
                IsCaseSensitive = ZalriLio.SQLCompare.Engine.Database.RetrieveCaseInformationFromLiveDatabase(m_Conn.CreateConnection()) ? TriState.True : TriState.False;
                Options opts = GetCompareOptions(m_Conn, IsCaseSensitive);

                m_Database.RegisterForDependencyViewer(connectionProperties, opts);

                m_Registered = true;
            }
		}

		/// <summary>Update the database.</summary>
		internal void SetDatabase(ZalriLio.SQLCompare.Engine.Database database) {
			lock (m_Lock) {
				if (m_Database != null) {
					m_Database.Status = null;
				}
				m_Database = database;
				m_Database.Status = m_Database_Status;
				m_Registered = true;
			}
		}

		/// <summary>Increment the reference count.</summary>
		internal void IncrementReferenceCount() {
			lock (m_Lock) {
				m_ReferenceCount++;
				Touch();
			}
		}

		/// <summary>Decrement the reference count.</summary>
		internal void DecrementReferenceCount() {
			lock (m_Lock) {
				m_ReferenceCount--;
				Touch();
			}
		}

		/// <summary>Update the access time.</summary>
		internal void Touch() {
			lock (m_Lock) {
				LastAccessTime = DateTime.Now.Ticks;
			}
		}

		private void OnStatus(EventArgs args) {
			m_EventHandlers.Fire(s_Status, this, args);
		}

		private void m_Database_Status(object sender, StatusEventArgs args) {
			OnStatus(args);
		}

		private void Dispose(bool disposing) {
			if (disposing) {
				if (!m_Disposed
				    && m_Database != null) {
					m_Database.Dispose();
				}
				m_Disposed = true;
			}
		}
    }

	/// <summary>
	/// Convenience functions that aren't appropriate on the enum itself.
	/// </summary>
	/// <seealso cref="SqlServerVersion"/>
	public static class SqlServerVersionHelper
	{
		/// <summary>
		/// Return a string given an appropriate version value.
		/// </summary>
		/// <param name="version">The <see cref="SqlServerVersion"/> enum.</param>
		/// <returns>A string, "SQL Server 2005", for example.</returns>
		public static string GetDisplayableString(SqlServerVersion version)
		{
			switch (version)
			{
				case SqlServerVersion.Unknown:
					return SqlServerVersionResources.VERSION_UNKNOWN;
				case SqlServerVersion.Sql70:
					return SqlServerVersionResources.VERSION_SQL70;
				case SqlServerVersion.Sql2000:
					return SqlServerVersionResources.VERSION_SQL2000;
				case SqlServerVersion.Sql2005:
					return SqlServerVersionResources.VERSION_SQL2005;
				case SqlServerVersion.Sql2008:
					return SqlServerVersionResources.VERSION_SQL2008;
				case SqlServerVersion.Sql2012:
					return SqlServerVersionResources.VERSION_SQL2012;
				case SqlServerVersion.Sql2014:
					return SqlServerVersionResources.VERSION_SQL2014;
				case SqlServerVersion.Sql2016:
					return SqlServerVersionResources.VERSION_SQL2016;
				default:
					throw new ArgumentOutOfRangeException(
						"version", string.Format(SqlServerVersionResources.ERR_INVALIDSQLSERVERVERSION, version));
			}
		}
	}

	/// <summary>Represents a reference to a database object that has not been resolved.</summary>
	internal class UnresolvedDatabaseObject : AbstractDatabaseObject, IComparable {
		#region Fields
		/// <summary>
		/// The qualified name of this object.
		/// </summary>
		private readonly DatabaseObjectName m_QualifiedName;
		#endregion

		/// <summary>
		/// Create a wrapper for a database object that hasn't been resolved.
		/// </summary>
		/// <param name="database">
		/// An <see cref="IDatabase" /> that we will attach this unresolved object to, or
		/// <see langword="null" /> to indicate preparation for a call to
		/// <see cref="AbstractDatabaseObject.Deserialise(XmlReader)" />.
		/// </param>
		/// <param name="qualifiedName">
		/// A <see cref="DatabaseObjectName"/> for this unresolved object.  We will store it here as
		/// being externally friendly for reporting, but when we come to deal with the data
		/// we know that the owner must be the schema.
		/// </param>
		internal UnresolvedDatabaseObject(IDatabase database, DatabaseObjectName qualifiedName)
			: base(database) {
			if (qualifiedName == null) throw new ArgumentNullException("qualifiedName");

			m_QualifiedName = qualifiedName;
		}

		/// <summary>Create an unresolved object using an XML document.</summary>
		/// <param name="database">The <see cref="IDatabase" /> that this unresolved object is attached to.</param>
		/// <param name="reader">Contains the XML document representing this object.</param>
		internal UnresolvedDatabaseObject(IDatabase database, XmlReader reader) {
			SetDatabase(database);

			reader.ReadStartElement(ELEMENT_DATABASEOBJECTWRAPPER);

			SetDependencyViewerID(long.Parse(reader.ReadElementString(ELEMENT_DEPENDENCYVIEWERID)));
			reader.ReadElementString(ELEMENT_HASSYSOBJECTID);
			reader.ReadElementString(ELEMENT_SHORTNAME);
			reader.ReadElementString(ELEMENT_HASOWNER);
			reader.ReadElementString(ELEMENT_OWNER);
			reader.ReadElementString(ELEMENT_HASQUALIFIEDNAME);

			m_QualifiedName = new DatabaseObjectName(reader);

			reader.ReadElementString(ELEMENT_OBJECTTYPE);
			IsSelected = Boolean.Parse(reader.ReadElementString(ELEMENT_ISSELECTED));

			reader.ReadEndElement();
		}

		public override bool HasSysObjectID { get { return false; } }
		public override int SysObjectID { get { return 0; } }

		public override string ShortName { get { return m_QualifiedName.Name; } }
		public override DatabaseObjectName QualifiedName { get { return m_QualifiedName; } }
		public override string DatabaseQualifiedName { get { return $"[{m_QualifiedName.Database}].{OwnerQualifiedName}"; } }

		public override string Owner { get { return m_QualifiedName.Owner; } }
		public override bool HasOwner { get { return true; } }

		public override DependencyViewerObjectType ObjectType { get { return DependencyViewerObjectType.Unknown; } }

		public override ISqlCompareDatabaseObjectAdapter Object { get { return null; } }
		public override bool IsUnresolvedReference { get { return true; } }

		#region IComparable Members
		/// <summary>
		/// Compare this wrapper with another.
		/// </summary>
		/// <param name="obj">
		/// Another wrapper to compare against this.
		/// </param>
		/// <returns>
		/// The relative sort order of this wrapper with the wrapper passed in.
		/// </returns>
		public int CompareTo(object obj) {
			return ToString().CompareTo((obj as UnresolvedDatabaseObject).ToString());
		}
		#endregion
	}

	/// <summary>UpdateEventArgs to represent the list of objects that have been updated.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class UpdateEventArgs : EventArgs {
		#region Constructors
		internal UpdateEventArgs(IList databaseObjects) {
			if (databaseObjects == null) throw new ArgumentNullException("databaseObjects");

			DatabaseObjects = databaseObjects;
		}
		#endregion

		#region Public Members
		public IList DatabaseObjects { get; }

		#endregion
	}

	/// <summary>
    /// Adapts a SQL Compare <see cref="IDatabaseObject" /> for use by the dependency viewer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StandardDatabaseObjectAdapter : AbstractSqlCompareDatabaseObjectAdapter {
		internal StandardDatabaseObjectAdapter(IDatabaseObject obj) :base( obj ) {
			if (obj == null) throw new ArgumentNullException("obj");
		}

		public IDatabaseObject DatabaseObject { get { return m_Wrapped as IDatabaseObject; } }

		public override string Name { get { return DatabaseObject.Name; } }
		public override string FullyQualifiedName { get { return DatabaseObject.FullyQualifiedName; } }
		public override ZalriLio.SQLCompare.Engine.Database Database { get { return DatabaseObject.Database; } }
        public override string Owner { get { return DatabaseObject.Owner; } }

		public override bool IsSqlCompareIDatabaseObject { get { return true; } }
		public override bool HasSqlCompareDatabase { get { return Database != null; } }
		public override bool HasFullyQualifiedName { get { return FullyQualifiedName != null; } }
		public override bool HasOwner { get { return Owner != null; } }
		public override DependencyViewerObjectType ObjectType { get{ return ObjectTypeHelper.GetDVObjectTypeFor(DatabaseObject.ObjectType);}}
	}

	internal class UniqueIDManager
    {
        // Object instances can provide an efficient lock when they use the object model
        // root Engine as the actual lock.  This means that we have to lock on something else.
        private static readonly object s_Lock = new object();
        private static long s_ID;

        private UniqueIDManager() { }

        internal static long LastID()
        {
            lock (s_Lock)
            {
                return s_ID;
            }
        }

        internal static long NextID()
        {
            lock (s_Lock)
            {
                return ++s_ID;
            }
        }

        internal static void RegisterUsedID(long usedID)
        {
            lock (s_Lock)
            {
                if (s_ID <= usedID)
                {
                    s_ID = usedID + 1;
                }
            }
        }
    }
}

namespace ZalriLio.DependencyViewer.Engine.Reporting {
	/// <summary>Provides a thin wrapper over <see cref="IReporter"/> that can also output text.</summary>
	public abstract class AbstractReporter : IReporter
    {
        /// <summary>Report only the selected objects if <see langword="true"/>.</summary>
        public virtual bool IncludeOnlySelected { get; set; } = true;

        /// <summary>Indicate that this reporter is going to report this object.</summary>
        public abstract event ReporterEventHandler ReportingObject;

        /// <summary>Write an XML report about <paramref name="engine"/> to <paramref name="writer"/>.</summary>
        public abstract void Report(DependencyViewerEngine engine, XmlWriter writer);

        /// <summary>Write a text report about <paramref name="engine"/> to <paramref name="writer"/>.</summary>
        public abstract void Report(DependencyViewerEngine engine, TextWriter writer);

        /// <summary>Write a text report about <paramref name="engine"/> to <paramref name="output"/>.</summary>
        public virtual void Report(DependencyViewerEngine engine, Stream output)
        {
            var writer = new StreamWriter(output, Encoding.Unicode);
            Report(engine, writer);
            writer.Flush();
        }

        /// <summary>Write a text report about <paramref name="engine"/> to the file given by <paramref name="filename"/>.</summary>
        public virtual void Report(DependencyViewerEngine engine, string filename)
        {
            using (var file = new FileStream(filename, FileMode.Create,
                                             FileAccess.ReadWrite, FileShare.None))
                Report(engine, file);
        }

        /// <summary>Write a text report about <paramref name="engine"/> to a string.</summary>
        public virtual string Report(DependencyViewerEngine engine)
        {
            using (var stringWriter = new StringWriter())
            {
                Report(engine, stringWriter);
                return stringWriter.ToString();
            }
        }
    }

	/// <summary>Indicates that we've been requested to report an object.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReporterEventArgs : EventArgs {
		public ReporterEventArgs(IDatabaseObjectWrapper obj) {
			Object = obj;
			Cancel = false;
		}

		public IDatabaseObjectWrapper Object { get; }
		public bool Cancel { get; set; }
	}
}
