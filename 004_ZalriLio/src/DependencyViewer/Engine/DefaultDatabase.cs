/*
 * Builds a dependency graph over one database: objects of the engine's Database are wrapped
 * through m_WrapperFactory into the m_AllObjects catalogue, and m_DependencyFactory records edges
 * between the wrappers. Loading runs in stages under m_Lock, ordered by m_LoadStatus: LoadObjects
 * wraps, ResolveStandardDependencies adds edges from the object model, and
 * ResolveParsedDependencies turns parsed names from m_DependencyStacks into edges in two passes.
 * Save writes a length-prefixed engine blob then length-prefixed XML, which the stream constructor
 * reads back in that order. UpdateDatabaseObjects clears all edges, reconciles against a freshly
 * registered copy of the database, swaps it in and raises removed, added and modified events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Xml;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Model.Dependencies;
using ZalriLio.Shared.ComparisonInterfaces;
using ZalriLio.Shared.ComparisonInterfaces.TSql;
using ZalriLio.Util;
using Database=ZalriLio.SQLCompare.Engine.Database;
using Queue=ZalriLio.SQLCompare.Engine.Queue;
using Index=ZalriLio.SQLCompare.Engine.Index;

namespace ZalriLio.DependencyViewer.Engine
{
	/// <summary>
	/// Loader for one database. A new instance built from a connection holds no objects until
	/// LoadObjects runs, while one built from a stream is already loaded and resolved to whatever
	/// status was saved. The three stage methods must run in order: objects, then standard
	/// dependencies, then parsed dependencies. UpdateDatabaseObjects drops every edge and leaves
	/// the status at AllObjectsLoaded, so the two resolution stages have to run again after an
	/// update.
	/// </summary>
	[Serializable]
	internal class DefaultDatabase : AbstractDependencyLoader, IDatabase, IComparable, IDatabaseObjectWrapperRetriever, IDependencyRetriever, IDependencyFixer, IUpdateable, IUnresolvedObjectStoreProvider, IXmlSpitter
	{
		#region Constants.
		/// <summary>
		/// Each ERR_ and WARN_ constant is a key into s_Resources. The string it looks up is used
		/// as a string.Format pattern, filled with the arguments given at each call site.
		/// </summary>
		private const string ERR_UNSUPPORTEDSQLSERVERVERSION = "ERR_UNSUPPORTEDSQLSERVERVERSION";
		private const string ERR_DUPLICATEOBJECTID = "ERR_DUPLICATEOBJECTID";
		private const string ERR_LOADINGOBJECTS = "ERR_LOADINGOBJECTS";
		private const string ERR_RESOLVINGSTANDARD = "ERR_RESOLVINGSTANDARD";
		private const string ERR_RESOLVINGPARSED = "ERR_RESOLVINGPARSED";
		private const string ERR_CANNOTSAVEWITHOUTENGINE = "ERR_CANNOTSAVEWITHOUTENGINE";
		private const string ERR_CANNOTFINDREMOVED = "ERR_CANNOTFINDREMOVED";
		private const string ERR_CANNOTFINDMODIFIED = "ERR_CANNOTFINDMODIFIED";
		private const string ERR_CANNOTFINDUNCHANGED = "ERR_CANNOTFINDUNCHANGED";
		private const string ERR_UNKNOWNDIFFERENCETYPE = "ERR_UNKNOWNDIFFERENCETYPE";
		private const string ERR_NOTVIEWTABLE = "ERR_NOTVIEWTABLE";

		private const string WARN_CANNOTRESOLVETWOPART = "WARN_CANNOTRESOLVETWOPART";
		private const string WARN_STRANGEIDENTIFIER = "WARN_STRANGEIDENTIFIER";
        private const string WARN_CANNOTRESOLVEQUOTEDSINGLEPART = "MSG_CANNOTRESOLVEQUOTEDSINGLEPART";

		// Differences on objects of this type are left out of an update.
		private const ObjectType FILTERED_OBJECT_TYPE = (ObjectType)33;
		#endregion Constants.

		#region XML constants.
		/// <summary>
		/// Element names shared by ToXml and the stream constructor. The reader expects exactly the
		/// order the writer produces.
		/// </summary>
		private const string ELEMENT_DEFAULTDATABASE = "DefaultDatabase";
		private const string ELEMENT_LOADSTATUS = "LoadStatus";
		#endregion XML constants.

		#region Resources
		/// <summary>
		/// Looks up the localised message patterns keyed by the constants above, using resources
		/// associated with this type.
		/// </summary>
		private static readonly ResourceManager s_Resources = new ResourceManager(typeof(DefaultDatabase));
		#endregion Resources

        /// <summary>
        /// Filegroup names gathered from tables, indexes, catalogs, partition schemes and queues.
        /// It is assigned in each constructor and never replaced, but UpdateFileGroups adds and
        /// removes entries in place.
        /// </summary>
        private readonly FileGroupManager m_FileGroups;
        private readonly DatabaseUnresolvedObjectStore m_UnresolvedStore;
		/// <summary>
		/// The four update lists (added, added view/table sub-objects, modified, removed) are only
		/// non-null during UpdateDatabaseObjects. AddObject and RemoveObject append to them, so
		/// those helpers may only run inside an update.
		/// </summary>
		private IList m_AddedObjects;
		private IList m_AddedViewTableSubObjects;
		/// <summary>
		/// Catalogue of every wrapper. It is looked up by sysobject id, by name, by type, and by
		/// type with a name; both WrapObjects and the stream constructor replace it wholesale.
		/// </summary>
		private DatabaseObjects m_AllObjects;
		[DoNotCapture]
		protected ConnectionProperties m_Conn;
		/// <summary>
		/// Reference-counted wrapper around the engine database, obtained from the shared cache.
		/// While it is null, LoadObjects treats the instance as not yet loaded. Dispose and a
		/// forced reload each give back one reference.
		/// </summary>
		protected SqlCompareDatabaseWrapper m_DatabaseWrapper;
		/// <summary>
		/// Creates every dependency and can find one by id. ClearDependencies replaces it, which
		/// drops all old dependencies from id lookup.
		/// </summary>
		private DependencyFactory m_DependencyFactory;
		/// <summary>
		/// For each sysobject id, a list of referenced names parsed from that object's definition.
		/// Pass 1 of parsed resolution consumes it, and ToXml writes it out.
		/// </summary>
		protected DependencyStacks m_DependencyStacks;
		private bool m_Disposed;
		/// <summary>
		/// Synchronised so that handlers may subscribe and unsubscribe from any thread. Each event
		/// is keyed by one of the static key objects below.
		/// </summary>
		private readonly EventHandlerSet m_EventHandlers = EventHandlerSet.Synchronized(new EventHandlerSet());
		private EventNotificationManager m_EventNotifications;
		/// <summary>
		/// Maps each Field to the table, view, user-defined type or function that owns it.
		/// FindSourceTable and the field-connecting methods rely on it, and PopulateFieldParentMap
		/// rebuilds it whenever the underlying database changes.
		/// </summary>
		protected FieldParentMap m_FieldsToParents;
		/// <summary>
		/// Only TriState.True makes name handling case sensitive. Unknown and False both lead to
		/// case-insensitive hashtables and name managers throughout this class.
		/// </summary>
		private TriState m_IsCaseSensitive = TriState.Unknown;
		/// <summary>
		/// The comparisons against this value rely on enum order: NotLoaded, then AllObjectsLoaded,
		/// then AllStandardDependenciesResolved, then AllParsedDependenciesResolved.
		/// </summary>
		private DependencyLoadStatus m_LoadStatus;
		private IList m_ModifiedObjects;
		/// <summary>
		/// Maps a source wrapper to the single-part names pass 1 could not resolve. Pass 1 creates
		/// it and pass 2 drains and nulls it. While it is null, ProcessParsedDependency drops
		/// deferrable unresolved names instead of recording them.
		/// </summary>
		protected IDictionary m_ParsedThatNeedPostProcessing;
		private IList m_RemovedObjects;
		private IServer m_Server;
        private DatabaseObjectWrapperFactory m_WrapperFactory;

        #region Event notifications.
        /// <summary>
        /// Each key is a distinct object instance, so identity alone separates the six events
        /// inside m_EventHandlers.
        /// </summary>
        private static readonly object s_UpdateStarted = new object();
        private static readonly object s_UpdateFinished = new object();
        private static readonly object s_UpdateFailed = new object();
        private static readonly object s_ObjectsRemoved = new object();
        private static readonly object s_ObjectsAdded = new object();
        private static readonly object s_ObjectsModified = new object();
        #endregion Event notifications.

        #region SerialisationConnectivity
        /// <summary>
        /// Builds an empty loader for a live connection; nothing is read from the server beyond
        /// server details. m_Server stays null until SetServer is called, and m_DatabaseWrapper
        /// stays null until LoadObjects runs.
        /// </summary>
        [DoNotCaptureVariables]
		internal DefaultDatabase(DependencyViewerEngine owner, ConnectionProperties conn, TriState isCaseSensitive)
			: base(owner)
		{
			// We must have a database and server, or we aren't going to get very far.
			if (null == conn)
				throw new ArgumentNullException("conn");

			// We do not have server details yet, so get details - this is the best way to get the server details correct.
			if (conn.IsCaseSensitiveInstance == TriState.Unknown)
				conn.RetrieveServerDetails();

			// The case-sensitivity argument is stored first, because the FileGroupManager below
			// reads it through IsCaseSensitive. Only an argument of True gives a case-sensitive
			// filegroup manager.
			m_Conn = conn;
			m_IsCaseSensitive = isCaseSensitive;
			m_DependencyFactory = new DependencyFactory(this);
			m_UnresolvedStore = new DatabaseUnresolvedObjectStore(this);
			m_FileGroups = new FileGroupManager(IsCaseSensitive == TriState.True);
			m_AllObjects = new DatabaseObjects(this);
		}

		/// <summary>
		/// Restores a loader from the layout Save writes: an Int64 length, that many bytes of
		/// engine database, an Int64 length, then that many bytes of Unicode XML. Each part is
		/// staged in a temporary file before it is read.
		/// </summary>
		[DoNotCaptureVariables]
		internal DefaultDatabase(DependencyViewerEngine owner, IServer server, Stream input)
			: base(owner)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (server == null)
				throw new ArgumentNullException("server");
			if (input == null)
				throw new ArgumentNullException("input");

			m_Server = server;

			// We need a temporary file manager for some dark purposes.
			TemporaryFileManager tempFileManager = Owner.TemporaryFileManager;

			// The reader is never disposed, so input stays open for the caller. Only ReadInt64 is
			// used on it, so the Unicode encoding only mirrors the writer in Save.
			BinaryReader binReader = new BinaryReader(input, System.Text.Encoding.Unicode);

			// Read the *QU* engine object into a temp file.
			long databaseLength = binReader.ReadInt64();
			// Save writes the database bytes straight after their length. The copy must therefore
			// take exactly databaseLength bytes, or the ReadInt64 for the XML length would read
			// from the wrong position.
			string databasePath = tempFileManager.GetNewTempFile();
			using (FileStream databaseStream = new FileStream(databasePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
				StreamPiper.PipeStream(input, databaseStream, databaseLength);

			// Load the engine object
		    m_DependencyFactory = new DependencyFactory(this);
			// The engine database is loaded before the XML is parsed, because the wrapper and
			// DatabaseObjects built from the XML refer to its objects through db.
			Database db = new Database();
			db.LoadFromDisk(databasePath);

			// Initialize the wrapper factory now so that subsequent loads which
			// use the factory will work.
			m_WrapperFactory = new DatabaseObjectWrapperFactory(this);

            // Read in the XML part to temp file.
            long xmlLength = binReader.ReadInt64();
            string xmlPath = tempFileManager.GetNewTempFile();
            using (FileStream xmlStream = new FileStream(xmlPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                StreamPiper.PipeStream(input, xmlStream, xmlLength);

		    // Read the XML.
            using (FileStream xmlStream = new FileStream(xmlPath, FileMode.Open, FileAccess.Read, FileShare.None))
            using (StreamReader reader = new StreamReader(xmlStream, System.Text.Encoding.Unicode))
            {
                XmlReader xmlReader = null;
                try
                {
                    // DTD processing is prohibited, so the saved XML cannot pull in external
                    // definitions while it is being read.
                    xmlReader = new XmlTextReader(reader) { DtdProcessing = DtdProcessing.Prohibit };

    				// The first element is our defaultdatabase element.
				    xmlReader.ReadStartElement(ELEMENT_DEFAULTDATABASE);

    				// Now we need to give back the load status we had before.
				    m_LoadStatus = (DependencyLoadStatus)Enum.Parse(typeof(DependencyLoadStatus), xmlReader.ReadElementString(ELEMENT_LOADSTATUS));

    				// This is the connection properties.
				    m_Conn = new ConnectionProperties(xmlReader);
				    // The handler is attached unscaled here. HandleDatabaseStatus still ignores
				    // events from any sender other than m_DatabaseWrapper.
				    m_DatabaseWrapper = new SqlCompareDatabaseWrapper(m_Conn, db);
				    m_DatabaseWrapper.Status += HandleDatabaseStatus;
                    m_FileGroups = new FileGroupManager(xmlReader);
					m_EventNotifications = new EventNotificationManager(db, IsCaseSensitive == TriState.True);
					m_UnresolvedStore = new DatabaseUnresolvedObjectStore(this, xmlReader);

				    // Our all objects cannot really be empty - we don't care about the load status.
				    m_AllObjects = new DatabaseObjects(this, db, xmlReader);

				    // And lastly, the dependency stack.
				    m_DependencyStacks = new DependencyStacks(xmlReader);

				    // Close up the database element.
				    xmlReader.ReadEndElement();
                }
                finally
                {
                    // Close the XML reader.
                    if (xmlReader != null)
                        xmlReader.Close();
                }
            }

			// Regrab the field/table mapping!
			PopulateFieldParentMap();
		}

		internal DatabaseObjectWrapperFactory WrapperFactory
		{
			get { return m_WrapperFactory; }
		}

		internal FileGroupManager FileGroups
		{
			get { return m_FileGroups; }
		}

		internal DependencyFactory DependencyFactory
		{
			get { return m_DependencyFactory; }
		}
		#endregion SerialisationConnectivity

		#region IDatabase
		public ConnectionProperties ConnectionProperties
		{
			[DoNotCaptureVariables]
			get { return m_Conn; }
		}
		
		public IServer Server
		{
			get { return m_Server; }
		}

		/// <summary>
		/// Comes from the connection's database name. CompareTo orders loaders by this value.
		/// </summary>
		public string Name
		{
			get { return m_Conn.Database; }
		}

		public DatabaseObjects DatabaseObjects
		{
			get { return m_AllObjects; }
		}
		#endregion IDatabase

		#region IDependencyLoader
		public override DependencyLoadStatus LoadStatus
		{
			get { return m_LoadStatus; }
		}

		/// <summary>
		/// Wraps every object of the database under m_Lock. If a wrapper already exists and
		/// behaviour is not ForceLoadAll, it only raises the start and finish events. Otherwise it
		/// drops any old wrapper, gets one from the shared cache, registers a reference and wraps
		/// the objects. On success the status becomes AllObjectsLoaded; on failure it stays
		/// NotLoaded.
		/// </summary>
		public override void LoadObjects(LoadBehaviour behaviour)
		{
			lock (m_Lock)
			{
				CheckLegalToPerformLoadAction(LoadAction.LoadingObjects);
				OnObjectLoadingStarted();

				// We're done if we've loaded.
				if (m_DatabaseWrapper != null && LoadBehaviour.ForceLoadAll != behaviour)
				{
					// Finished is raised even when nothing was loaded, so listeners always see a
					// start paired with an end.
					OnObjectLoadingFinished();
					return;
				}

				// The status is reset before any work starts, so a failure part-way through leaves
				// NotLoaded rather than a stale later stage.
				m_LoadStatus = DependencyLoadStatus.NotLoaded;

				try
				{
                    CurrentLoadAction = AbstractDependencyLoader.LoadAction.LoadingObjects;

					// We want 2/3 of the progress of database load to be generating our own objects on top of that.
					ScaledCancellable databaseStatusScale = new ScaledCancellable(null, 2, 0, 50);
					StatusEventHandler handleDatabaseStatus = HandleDatabaseStatus;

					if (m_DatabaseWrapper != null)
					{
						m_DatabaseWrapper.Status -= handleDatabaseStatus;
						// Gives back this loader's reference to the previously cached database
						// before a new one is obtained.
						m_DatabaseWrapper.DecrementReferenceCount();
						m_DatabaseWrapper = null;
					}

					// Grab the database, passing through our status event handler from the
					// actual loading of the database, and also registering us as a reference to it.
					SqlCompareDatabaseWrapper wrapper = SqlCompareDatabaseCache.GetInstance().GetDatabaseFor(m_Conn);
                    // Status from the cached wrapper is rescaled by databaseStatusScale before it
                    // reaches HandleDatabaseStatus. That handler ignores senders other than
                    // m_DatabaseWrapper, which is assigned two lines below.
                    wrapper.Status += delegate(object o, StatusEventArgs e) { handleDatabaseStatus(o, databaseStatusScale.Scale(e)); };
					// Registers this loader as a holder of the cached database. Dispose or the
					// next forced reload releases the reference through DecrementReferenceCount.
					wrapper.Register();
					m_DatabaseWrapper = wrapper;
					// The loaded database's own case sensitivity replaces whatever was passed to
					// the constructor.
					IsCaseSensitive = m_DatabaseWrapper.IsCaseSensitive;

					OnStatus("Loading dependency objects", 33);
                    // Wrapping progress is reported through a separate scaled channel to the same
                    // handler, after the 33 percent status above.
                    ScaledCancellable wrapCancellable = new ScaledCancellable(new NullCancellable(), 0.3, 33, 66);
					wrapCancellable.Status = handleDatabaseStatus;
                    WrapObjects(wrapCancellable);

                    // If we get so far, we've all gone well.
                    m_LoadStatus = DependencyLoadStatus.AllObjectsLoaded;
					CurrentLoadAction = LoadAction.NoAction;
					OnObjectLoadingFinished();
				}
				catch (StackOverflowException)
				{
					// The three fatal runtime exception types propagate at once, skipping the
					// message and failure event that other exceptions get.
					throw;
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch (ExecutionEngineException)
				{
					throw;
				}
				catch (Exception e)
				{
					// Clears the current action before reporting, so the loader is no longer
					// marked as loading objects. The message carries server, database and the
					// exception text, the failure event follows, and the exception is rethrown.
					CurrentLoadAction = LoadAction.NoAction;
					Owner.Messages.AddMessage(new Message(MessageCategory.ObjectLoading, MessageSeverity.NonCriticalError,
						string.Format(s_Resources.GetString(ERR_LOADINGOBJECTS), ConnectionProperties.Server, ConnectionProperties.Database, e.Message), null, e));
					OnObjectLoadingFailed(e);

					// Rethrow.
					throw;
				}
			}
		}
		#endregion IDependencyLoader

		#region IDatabase
		public TriState IsCaseSensitive
		{
			get { return m_IsCaseSensitive; }
			protected set { m_IsCaseSensitive = value; }
		}
		#endregion IDatabase

		#region IDependencyRetriever
		/// <summary>
		/// Adds the edges that come straight from the engine's object model. It skips work when
		/// already at AllStandardDependenciesResolved or later, unless behaviour is ForceLoadAll.
		/// The Connect methods throw NullReferenceException when a wrapper is missing; such an
		/// exception is logged here and rethrown, and the status is left where it was.
		/// </summary>
		public override void ResolveStandardDependencies(LoadBehaviour behaviour)
		{
			lock (m_Lock)
			{
				CheckLegalToPerformLoadAction(LoadAction.ResolvingStandardDependencies);
				OnStandardResolutionStarted();

				// We're done if we've loaded.
				if (LoadStatus >= DependencyLoadStatus.AllStandardDependenciesResolved && LoadBehaviour.ForceLoadAll != behaviour)
				{
					OnStandardResolutionFinished();
					return;
				}

				try
				{
					// A forced reload first drops every existing edge so they are not created
					// twice. ClearDependencies does nothing while the status is AllObjectsLoaded
					// or lower.
					if (LoadBehaviour.ForceLoadAll == behaviour)
						ClearDependencies();

					CurrentLoadAction = LoadAction.ResolvingStandardDependencies;
					// Must run before ConnectForeignKeys, which deletes the direct table-to-table
					// edges made here and replaces them with edges through the foreign key.
					SiphonSysObjectsDependencies();
					ConnectForeignKeys();
					ConnectIndexes();
					ConnectTriggers();
					ConnectContracts();
					ConnectDdlTriggers();
					ConnectFullTextCatalogs();
					ConnectMessageTypes();
					ConnectPartitionSchemes();
					ConnectQueues();
					ConnectRoles();
					ConnectServices();
					ConnectUsers();
				    ConnectUserDefinedTypes();
					ConnectFullTextStoplists();
				    ConnectFunctions();
					ConnectStoredProcedures();
					ConnectXmlSchemaCollections();
					ConnectCheckConstraints();
					ConnectFileGroups();
                    ConnectFieldsToDefaults();
                    ConnectFieldsToRules();
					ConnectFieldsToUserDefinedTypes();
					ConnectOwnerDependencies();

					// If we get so far, we've all gone well.
					m_LoadStatus = DependencyLoadStatus.AllStandardDependenciesResolved;
					CurrentLoadAction = LoadAction.NoAction;
					OnStandardResolutionFinished();
				}
				catch (StackOverflowException)
				{
					throw;
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch (ExecutionEngineException)
				{
					throw;
				}
				catch (Exception e)
				{
					CurrentLoadAction = LoadAction.NoAction;
					Owner.Messages.AddMessage(new Message(MessageCategory.ObjectLoading, MessageSeverity.NonCriticalError, 
						string.Format(s_Resources.GetString(ERR_RESOLVINGSTANDARD), ConnectionProperties.Server, ConnectionProperties.Database, e.Message), null, e));
					OnStandardResolutionFailed(e);

					// Rethrow.
					throw;
				}
			}
		}
   
		/// <summary>
		/// Both passes run under one lock; Monitor locks are re-entrant, so each pass can take
		/// m_Lock again. Pass 2 consumes the deferred names pass 1 recorded. If pass 1 throws, pass
		/// 2 never runs.
		/// </summary>
		public override void ResolveParsedDependencies(LoadBehaviour behaviour)
		{
			lock (m_Lock)
			{
				ResolveParsedDependenciesPass1(behaviour);
				ResolveParsedDependenciesPass2(behaviour);
			}
		}

		/// <summary>
		/// Removes every edge by clearing each wrapper's dependencies and replacing the factory.
		/// Wrappers remain, and the status drops back to AllObjectsLoaded. When no dependencies
		/// have been resolved yet, it returns without changes.
		/// </summary>
		public override void ClearDependencies()
		{
			lock (m_Lock)
			{
				// All dependencies are contained within each objects - just clear those,
				// and then make a new dependency factory to wipe out the old ones.
				if (m_LoadStatus <= DependencyLoadStatus.AllObjectsLoaded)
					return;

				foreach (AbstractDatabaseObject currObject in m_AllObjects)
					currObject.ClearDependencies();

				// A new factory forgets all old dependency ids, so
				// GetDependencyByDependencyViewerID cannot return a cleared edge.
				m_DependencyFactory = new DependencyFactory(this);

				// Mark the load status.
				m_LoadStatus = DependencyLoadStatus.AllObjectsLoaded;
			}
		}
		#endregion IDependencyRetriever

		#region IDependencyLoader
        /// <summary>
        /// Writes the layout the stream constructor reads. Each part is written to a temporary file
        /// first, so its length is known and can be written as an Int64 prefix before the bytes are
        /// piped to target. It needs an owning engine, a loaded database wrapper and dependency
        /// stacks.
        /// </summary>
        public override void Save(Stream target)
        {
            DependencyViewerEngine owner = Owner;
            if (owner == null)
                throw new InvalidOperationException(s_Resources.GetString(ERR_CANNOTSAVEWITHOUTENGINE));
            TemporaryFileManager tempFileManager = Owner.TemporaryFileManager;

			// We need to write out, to the target, an engine object en orassant.
			string databasePath = tempFileManager.GetNewTempFile();
			// The engine database is saved through a file because its size must be known before
			// anything is written to target.
			m_DatabaseWrapper.Database.SaveToDisk(databasePath);

            // Make a binary writer for convenience.
		    BinaryWriter binaryWriter = new BinaryWriter(target, System.Text.Encoding.Unicode);

            // And push the stream length out along the target.
            using (FileStream databaseStream = new FileStream(databasePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // FileStream.Length is a long, so this writes the eight-byte Int64 that ReadInt64
                // expects.
                binaryWriter.Write(databaseStream.Length);
                // Flushing the writer before piping directly into target keeps the length prefix
                // ahead of the content bytes.
                binaryWriter.Flush();
                target.Flush();

                // Pipe it (I was always told to be cruel, to be unkind).
                StreamPiper.PipeStream(databaseStream, target);
            }

            // Now we need to write the current DVE file into a temporary file as well.
            databasePath = tempFileManager.GetNewTempFile();
    		using (FileStream databaseStream = new FileStream(databasePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                XmlTextWriter writer = null;
                try
                {
                    // Unicode encoding matches the StreamReader the stream constructor uses for
                    // this part.
                    writer = new XmlTextWriter(databaseStream, System.Text.Encoding.Unicode);
                    ToXml(writer);
                    writer.Flush();

                    target.Flush();
                }
                finally
                {
                    if (writer != null)
                        writer.Close();
                }   
            }

            // And out the XML temporary file we go.
            using (FileStream databaseStream = new FileStream(databasePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                binaryWriter.Write(databaseStream.Length);
                binaryWriter.Flush();
                target.Flush();

                // Pipe it (I was always told to be cruel, to be unkind).
                StreamPiper.PipeStream(databaseStream, target);
            }
        }
		#endregion IDependencyLoader

		#region IComparable
		/// <summary>
		/// Orders databases by Name using string.CompareTo. obj must be a DefaultDatabase: for null
		/// or any other type the cast gives null and reading Name throws.
		/// </summary>
		public int CompareTo(object obj)
		{
			return Name.CompareTo((obj as DefaultDatabase).Name);
		}
		#endregion IComparable

		#region IDatabaseObjectWrapperRetriever
		/// <summary>
		/// Looks in the loaded catalogue first and then in the placeholders for unresolved names,
		/// so an id from either source can be found.
		/// </summary>
		public IDatabaseObjectWrapper GetObjectByDependencyViewerID(long id)
		{
			IDatabaseObjectWrapper result = m_AllObjects == null ? null : m_AllObjects.GetObjectByDependencyViewerID(id);
		    return result ?? m_UnresolvedStore.GetObjectByDependencyViewerID(id);
		}
		#endregion IDatabaseObjectWrapperRetriever

		#region IDependencyRetriever
		public IDependency GetDependencyByDependencyViewerID(long id)
		{
			return m_DependencyFactory.GetDependencyByDependencyViewerID(id);
		}
		#endregion IDependencyRetriever

		#region IDependencyFixer
		public void FixupDependencies()
		{
			m_AllObjects.FixupDependencies();
		}
		#endregion IDependencyFixer

		#region IUnresolvedObjectStoreProvider
		public IUnresolvedObjectStore GetUnresolvedObjectStore()
		{
			return m_UnresolvedStore;
		}
		#endregion IUnresolvedObjectStoreProvider

		#region IXmlSpitter
		/// <summary>
		/// Writes load status, connection, filegroups, unresolved store, all objects and dependency
		/// stacks, in the exact order the stream constructor reads them. m_DependencyStacks must
		/// already be set, by WrapObjects or by deserialisation.
		/// </summary>
		public void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement(ELEMENT_DEFAULTDATABASE);
			{
				writer.WriteElementString(ELEMENT_LOADSTATUS, m_LoadStatus.ToString());

				m_Conn.ToXml(writer);
                m_FileGroups.ToXml(writer);
			    m_UnresolvedStore.ToXml(writer);
                m_AllObjects.ToXml(writer);
			    m_DependencyStacks.ToXml(writer);
			}
			writer.WriteEndElement();
		}

		public string ToXml()
		{
			return XmlSpitterHelper.ToXml(this);
		}
		#endregion IXmlSpitter

		#region Private abstract methods from AbstractDependencyLoader
		/// <summary>
		/// First pass of parsed resolution. Unless behaviour is ForceLoadAll or
		/// NotLoadedAndUnresolved, it stops early once at AllParsedDependenciesResolved. Otherwise
		/// it resolves service-broker and synonym references right away, then each parsed name in
		/// m_DependencyStacks. Unresolved single-part names from the stacks are deferred to pass 2.
		/// </summary>
		public virtual void ResolveParsedDependenciesPass1(LoadBehaviour behaviour)
		{
			lock(m_Lock)
			{
				// The deferral table is created before the legality check and the early return, so
				// pass 2 always finds a table, even if it is empty.
				m_ParsedThatNeedPostProcessing = new Hashtable();
				CheckLegalToPerformLoadAction(LoadAction.ResolvingParsedDependencies);
				OnParsedResolutionStarted();

				// We're done if we've loaded.
				if (LoadStatus >= DependencyLoadStatus.AllParsedDependenciesResolved && behaviour != LoadBehaviour.ForceLoadAll && behaviour != LoadBehaviour.NotLoadedAndUnresolved)
				{
					// This early return leaves the deferral table empty, so pass 2 then only
					// prunes edges and sets the status.
					OnParsedResolutionFinished();
					return;
				}

				try
				{
					// Ach.
					CurrentLoadAction = LoadAction.ResolvingParsedDependencies;

					// Connect up service bindings.
					ConnectServiceBindings();
					ConnectEventNotifications();
					ConnectRoutes();
					ConnectSynonyms();
					ConnectQueuesToActivationProcedures();

					// O, folly!
				    DependencyStacks dependencies = m_DependencyStacks;

                    // Duplicate detection follows the database's case sensitivity. In a
                    // case-insensitive database, "dbo.Foo" and "DBO.FOO" in one object's list are
                    // processed once; in a case-sensitive one, both are processed.
                    bool caseSensitive = IsCaseSensitive == TriState.True;
                    IDictionary seenObjects = caseSensitive ? new Hashtable() : new Hashtable(StringComparer.InvariantCultureIgnoreCase);

				    // Keys are sysobject ids. An id with no wrapper, for example a default when
				    // IncludeDefaults is off, is skipped.
				    foreach (int objectID in dependencies.Keys)
				    {
                        IDatabaseObjectWrapper source = m_AllObjects[objectID];
                        if (null == source)
                            continue;

				        IList parsedList = dependencies[objectID];
                        if (null == parsedList)
                            continue;

				        // Cleared for each source, so duplicates are only suppressed within one
				        // object's list and never across objects.
				        seenObjects.Clear();
                        foreach (string parsed in parsedList)
                        {
                            // We don't want to process the same dependency twice.
                            if (!seenObjects.Contains(parsed))
                            {
                                seenObjects.Add(parsed, true);
                                // Deferral is on (true), so an unknown single-part name is queued
                                // in m_ParsedThatNeedPostProcessing instead of being resolved now.
                                ProcessParsedDependency(source, parsed, true);
                            }
                        }
				    }
				}
				catch (StackOverflowException)
				{
					throw;
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
				catch (ExecutionEngineException)
				{
					throw;
				}
				catch (Exception e)
				{
					CurrentLoadAction = LoadAction.NoAction;
					Owner.Messages.AddMessage(new Message(MessageCategory.ObjectLoading, MessageSeverity.NonCriticalError,
						string.Format(s_Resources.GetString(ERR_RESOLVINGPARSED), ConnectionProperties.Server, ConnectionProperties.Database, e.Message), null, e));
					OnParsedResolutionFailed(e);

					// Rethrow.
					throw;
				}
			}
		}

		/// <summary>
		/// Second pass. It retries every deferred single-part name with isSecondComing set, then
		/// discards the table, prunes edges missing an end and marks parsed resolution complete.
		/// Unlike pass 1, it has no legality check or early return.
		/// </summary>
		public virtual void ResolveParsedDependenciesPass2(LoadBehaviour behaviour) 
		{
			lock(m_Lock)
			{
				// The keys are copied into an ArrayList so that enumeration does not depend on the
				// live hashtable.
				foreach (IDatabaseObjectWrapper objectNeedingPostProcessing in new ArrayList(m_ParsedThatNeedPostProcessing.Keys))
				{
					foreach (string parsed in (IList) m_ParsedThatNeedPostProcessing[objectNeedingPostProcessing])
						ProcessParsedDependency(objectNeedingPostProcessing, parsed, true, true);
				}

				// A null table makes any later ProcessParsedDependency call drop deferrable
				// unresolved names instead of queueing them.
				m_ParsedThatNeedPostProcessing = null;

				// Runs after all parsed edges exist, removing any edge that has neither an object
				// nor a name at its source or at its target.
				CleanUpDependencies();

				// If we get so far, we've all gone well.
				m_LoadStatus = DependencyLoadStatus.AllParsedDependenciesResolved;
				CurrentLoadAction = LoadAction.NoAction;
				OnParsedResolutionFinished();
			}
		}
		#endregion Private abstract methods from AbstractDependencyLoader

		protected void WrapObjects(ICancellable cancellable)
		{
			ProgressPercentageTracker tracker = new ProgressPercentageTracker(cancellable);
			// Each following step calls Increment once, and the tracker reports progress through
			// the cancellable it wraps.
			tracker.UpperLimit = 40;
			Database database = m_DatabaseWrapper.Database;

			// Our dependency stacks come from our database, if we don't already have them.
			if (m_DependencyStacks == null)
				m_DependencyStacks = new DependencyStacks(database.GetDependencyStacks());
	
            // A fresh factory and catalogue mean wrappers from any earlier load are discarded;
            // nothing carries over except m_DependencyStacks.
            m_WrapperFactory = new DatabaseObjectWrapperFactory(this);

		    // Store them all!
		    m_AllObjects = new DatabaseObjects(this);

		    // We need all of the objects with a sysobject id.
		    GrabSysobjectsIdentifiableObjects();
		    tracker.Increment();

		    // Lastly, we need the field/table mapping for dependency purposes.
		    PopulateFieldParentMap();
		    tracker.Increment();

			// Foreign keys, indexes and triggers are wrapped only after tables and views exist in
			// the catalogue and the field map is built.
			GrabForeignKeys();
			tracker.Increment();

            GrabOtherObjects(database.UserDefinedTypes);
            tracker.Increment();

            // Index wrappers are created with their parent view or table, which the wrapper
            // factory needs in order to place them.
            GrabIndexes();
            tracker.Increment();

			// GrabTriggers also creates the trigger-to-parent edge here, during loading, since
			// both wrappers already exist at this point.
			GrabTriggers();
			tracker.Increment();

			GrabOtherObjects(database.Assemblies);
			tracker.Increment();

			GrabOtherObjects(database.AsymmetricKeys);
			tracker.Increment();

			GrabOtherObjects(database.Certificates);
			tracker.Increment();

			GrabOtherObjects(database.Contracts);
			tracker.Increment();

			GrabOtherObjects(database.DdlTriggers);
			tracker.Increment();

			GrabEventNotifications();
			tracker.Increment();

			GrabFullTextCatalogs();
			tracker.Increment();

			GrabOtherObjects(database.MessageTypes);
			tracker.Increment();

			GrabOtherObjects(database.PartitionFunctions);
			tracker.Increment();

			GrabPartitionSchemes();
			tracker.Increment();

			GrabQueues();
			tracker.Increment();

			GrabOtherObjects(database.Roles);
			tracker.Increment();

			GrabOtherObjects(database.Routes);
			tracker.Increment();

			GrabOtherObjects(database.Rules);
			tracker.Increment();

			GrabOtherObjects(database.Schemas);
			tracker.Increment();

			GrabOtherObjects(database.Services);
			tracker.Increment();

			GrabOtherObjects(database.ServiceBindings);
			tracker.Increment();

			GrabOtherObjects(database.SymmetricKeys);
			tracker.Increment();

			if (Owner.Options.IncludeUsers)
				tracker.Increment();
			GrabOtherObjects(database.Users);
			tracker.Increment();

			GrabOtherObjects(database.XmlSchemaCollections);
			tracker.Increment();

			GrabOtherObjects(database.FullTextStoplists);
			tracker.Increment();

            GrabOtherObjects(database.Sequences);
			tracker.Increment();

			GrabOtherObjects(database.SearchPropertyLists);
			tracker.Increment();

		    GrabCheckConstraints();
            tracker.Increment();

            GrabFileGroups();
		    tracker.Increment();
		}

		/// <summary>
		/// Gives back the database reference at most once; later calls and calls with disposing
		/// false change nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// m_Disposed is set in the finally block, so even if DecrementReferenceCount
					// throws, a second Dispose will not decrement again.
					if (!m_Disposed)
					{
						// Reduce through the database wrapper.
						if (null != m_DatabaseWrapper)
							m_DatabaseWrapper.DecrementReferenceCount();
					}
				} 
				finally
				{
					m_Disposed = true;
				}
			}
		}

		/// <summary>
		/// The connection constructor leaves m_Server unset, so this supplies it. Three-part names
		/// in ProcessParsedDependency are resolved through Server.
		/// </summary>
		internal void SetServer(IServer server)
		{
			m_Server = server;
		}

		#region SqlCompareObject grabbing.

		/// <summary>
		/// Wraps each object that has a sysobject id and skips the rest. The first object seen with
		/// a given id wins; any later object with the same id is reported as a non-critical error
		/// and left unwrapped.
		/// </summary>
		private void GrabSysobjectsIdentifiableObjects<T>(IDatabaseObjects<T> objects) where T : IDatabaseObject
		{
			foreach (T current in objects)
			{
				IDatabaseObject sqlcCurrent = current;
				var withSysobjectID = sqlcCurrent as ISysobjectIdentifiable;
				if (withSysobjectID == null)
					continue;

				int sysobjectID = withSysobjectID.SysobjectID;

				// We really need to block out duplicate objects.
				if (m_AllObjects.Contains(sysobjectID))
				{
					// We're done block them, we'll put them in messages and we will use the
					// object that's already alreaedy in our object mapper.
					IDatabaseObjectWrapper existingObject = m_AllObjects[sysobjectID];
					// The message names both the object already kept and the one rejected, with
					// their localised type names, for the current server and database.
					Owner.Messages.AddMessage(new Message(MessageCategory.ObjectLoading,
						MessageSeverity.NonCriticalError,
						string.Format(s_Resources.GetString(ERR_DUPLICATEOBJECTID),
							m_Conn.Server, m_Conn.Database,
							existingObject.OwnerQualifiedName, ObjectTypeHelper.GetI18nTypeString(existingObject.Object.ObjectType),
							sqlcCurrent.FullyQualifiedName, ObjectTypeHelper.GetI18nTypeString(sqlcCurrent.ObjectType))));
				}
				else
				{
					IDatabaseObjectWrapper wrapped = m_WrapperFactory.CreateWrapper(sqlcCurrent);
					m_AllObjects.AddObject(wrapped);
				}
			}
		}

		/// <summary>
		/// The call order decides which object wins on a duplicate id: defaults when
		/// IncludeDefaults is on, then functions, procedures, synonyms, tables and views. For
		/// example, a view sharing an id with a table is the one rejected.
		/// </summary>
		private void GrabSysobjectsIdentifiableObjects()
		{
			Database database = m_DatabaseWrapper.Database;
			if (Owner.Options.IncludeDefaults)
				GrabSysobjectsIdentifiableObjects(database.Defaults);
            GrabSysobjectsIdentifiableObjects(database.Functions);
			GrabSysobjectsIdentifiableObjects(database.StoredProcedures);
			GrabSysobjectsIdentifiableObjects(database.Synonyms);
			GrabSysobjectsIdentifiableObjects(database.Tables);
			GrabSysobjectsIdentifiableObjects(database.Views);
		}

		private void PopulateFieldParentMap<T>(IEnumerable<T> parents) where T : ViewTableSuperClass
		{
			foreach (T fieldcontainingObject in parents)
				m_FieldsToParents.AddFields(fieldcontainingObject);
		}

		/// <summary>
		/// Rebuilds the field-to-owner map from the current database. It runs after wrapping, after
		/// deserialising and after an update, because the Field objects change whenever the
		/// Database does.
		/// </summary>
		private void PopulateFieldParentMap()
		{
			Database database = m_DatabaseWrapper.Database;

			m_FieldsToParents = new FieldParentMap();
			PopulateFieldParentMap(database.Tables);
			PopulateFieldParentMap(database.Views);

			foreach ( UserDefinedType udt in database.UserDefinedTypes)
			{
				if (null != udt.TypeTable)
				{
					// Fields of a table type are mapped to the user-defined type itself, not to
					// its TypeTable, so field edges attach to the type.
					m_FieldsToParents.AddFields(udt, udt.TypeTable);
				}
			}

		    foreach (Function func in database.Functions)
		    {
		        m_FieldsToParents.AddFields(func);
		    }
		}

		/// <summary>
		/// Every foreign key is wrapped regardless of IncludeForeignKeys; that option only changes
		/// how ConnectForeignKeys wires the edges.
		/// </summary>
		private void GrabForeignKeys()
		{
			Database database = m_DatabaseWrapper.Database;

			foreach (Table currTable in database.Tables)
			{
				foreach (ForeignKey currForeign in currTable.ForeignKeys)
				{
					m_AllObjects.AddObject(m_WrapperFactory.CreateWrapper(currForeign));
				}
			}
		}

        /// <summary>
        /// Wraps each index of one view or table and adds it to the catalogue; no edges are made
        /// here.
        /// </summary>
        private void GrabIndexes(ViewTableSuperClass vt)
        {
            foreach (Index currIndex in vt.Indexes)
            {
                IDatabaseObjectWrapper indexWrapper = m_WrapperFactory.CreateWrapper(vt, currIndex);
                m_AllObjects.AddObject(indexWrapper);
            }
        }

		private void GrabIndexes()
		{
			Database database = m_DatabaseWrapper.Database;

			foreach (Table currTable in database.Tables)
			{
			    GrabIndexes(currTable);
			}

			foreach (View currView in database.Views)
			{
                GrabIndexes(currView);
			}
		}

        /// <summary>
        /// Adds an index-to-parent edge for each index, looking up both wrappers through the
        /// factory indexer.
        /// </summary>
        private void ConnectIndexes(ViewTableSuperClass vt)
        {
            foreach (Index currIndex in vt.Indexes)
            {
                m_DependencyFactory.CreateDependency(m_WrapperFactory[currIndex], m_WrapperFactory[vt]);
            }
        }

		/// <summary>
		/// Adds the index edges for every table and view. A table with a full-text index also gets
		/// an edge from that full-text key index to the table.
		/// </summary>
		private void ConnectIndexes()
		{
			Database database = m_DatabaseWrapper.Database;

			foreach (Table currTable in database.Tables)
			{
                ConnectIndexes(currTable);

                // And for the kicker, we also need our dependency to the full text index, if it has one.
                if (currTable.HasFullTextIndex)
                {
					Index keyIndex = currTable.KeyIndexForFullTextIndex;
					if (null != keyIndex)
						m_DependencyFactory.CreateDependency(m_WrapperFactory[keyIndex], m_WrapperFactory[currTable]);
                }
			}

			foreach (View currView in database.Views)
			{
                ConnectIndexes(currView);
			}
		}

        private void GrabTriggers(ViewTableSuperClass vt)
        {
            foreach (Trigger currTrigger in vt.Triggers)
            {
                IDatabaseObjectWrapper triggerWrapper = m_WrapperFactory.CreateWrapper(currTrigger);
                m_AllObjects.AddObject(triggerWrapper);
                m_DependencyFactory.CreateDependency(triggerWrapper, m_WrapperFactory[vt]);
            }
        }

		private void GrabTriggers()
		{
			Database database = m_DatabaseWrapper.Database;

			foreach (Table currTable in database.Tables)
			    GrabTriggers(currTable);

            foreach (View currView in database.Views)
                GrabTriggers(currView);
		}

        /// <summary>
        /// For each trigger on vt, adds edges to its parent, its CLR assembly and its EXECUTE AS
        /// user. Any wrapper that cannot be found raises NullReferenceException, which
        /// ResolveStandardDependencies logs and rethrows.
        /// </summary>
        private void ConnectTriggers(ViewTableSuperClass vt)
        {
            foreach (Trigger currTrigger in vt.Triggers)
            {
                IDatabaseObjectWrapper triggerWrapper = m_WrapperFactory[currTrigger];
                if (null == triggerWrapper)
                {
					throw new NullReferenceException(string.Format("Unable to find wrapper for DML trigger {0}.", currTrigger.FullyQualifiedName));
                }

                IDatabaseObjectWrapper parentWrapper = m_WrapperFactory[vt];
                if (null == parentWrapper)
                {
					throw new NullReferenceException(string.Format("Unable to find view/table '{0}' for DML trigger '{1}'.", vt.FullyQualifiedName, currTrigger.FullyQualifiedName));
                }
            
                m_DependencyFactory.CreateDependency(triggerWrapper, parentWrapper);
           
				// Trigger assembly.
			    ClrAssembly assembly = currTrigger.Assembly;
			    if (null != assembly)
			    {
					parentWrapper = m_WrapperFactory[assembly];
			        if (null == parentWrapper)
			        {
						throw new NullReferenceException(string.Format("Unable to find wrapper for assembly {0} associated with DML trigger {1}.", assembly.FullyQualifiedName, currTrigger.FullyQualifiedName));
			        }
			        
			        m_DependencyFactory.CreateDependency(triggerWrapper, parentWrapper);
			    }

				// Trigger user.
                User user = currTrigger.ExecuteAs;
			    if (null != user)
			    {
					parentWrapper = m_WrapperFactory[user];
			        if (null == parentWrapper)
			        {
						throw new NullReferenceException(string.Format("Unable to find wrapper for user {0} associated with DML trigger {1}.", user.FullyQualifiedName, currTrigger.FullyQualifiedName));
			        }
			        
			        m_DependencyFactory.CreateDependency(triggerWrapper, parentWrapper);
                }
            }
        }

        private void ConnectTriggers()
		{
			Database database = m_DatabaseWrapper.Database;

			foreach (Table currTable in database.Tables)
			{
				ConnectTriggers(currTable);
			}

			foreach (View currView in database.Views)
			{
                ConnectTriggers(currView);
            }
		}

        /// <summary>
        /// Wraps every object of one collection and adds it without the duplicate-id check used for
        /// sysobject-identified objects.
        /// </summary>
        private void GrabOtherObjects<T>(IDatabaseObjects<T> objects) where T : IDatabaseObject
        {
            foreach (T currObject in objects)
            {
                m_AllObjects.AddObject(m_WrapperFactory.CreateWrapper(currObject));
            }
        }

		private void GrabFullTextCatalogs()
		{
			FullTextCatalogs catalogs = m_DatabaseWrapper.Database.FullTextCatalogs;
			GrabOtherObjects(catalogs);
		}

		private void GrabPartitionSchemes()
		{
			PartitionSchemes schemes = m_DatabaseWrapper.Database.PartitionSchemes;
			GrabOtherObjects(schemes);
		}

		private void GrabQueues()
		{
			Queues queues = m_DatabaseWrapper.Database.Queues;
			GrabOtherObjects(queues);
		}

        #region FileGroups grabbing
        /// <summary>
        /// A partitioned index stores a partition scheme name in FileGroupOrPartitionScheme;
        /// ConnectIndexesToPartitionSchemes looks it up as a scheme. Skipping those indexes keeps
        /// scheme names out of the filegroup manager.
        /// </summary>
        private void GrabFileGroups(FileGroupManager fileGroups, Indexes indexes)
		{
			// Grab the FG for an index - but only if it isn't a partition!
            foreach (Index index in indexes)
			{
				if (index.IsPartitioned)
					continue;
                fileGroups.AddFileGroup(index.FileGroupOrPartitionScheme);
			}
		}

        /// <summary>
        /// Collects filegroup names from database into fileGroups. It fills m_FileGroups on load;
        /// on update it fills a fresh manager for the new database, which UpdateFileGroups then
        /// compares with the old one. It collects nothing when IncludeFileGroups is off.
        /// </summary>
        private void GrabFileGroups(Database database, FileGroupManager fileGroups)
		{
			if (!Owner.Options.IncludeFileGroups) 
				return;

			// Grab those FGs, but careful careful now!
			foreach (Table currTable in database.Tables)
			{
				// Data FG before we add indexes.
                fileGroups.AddFileGroup(currTable.FileGroup);

                // Manage the filestream/text FGs.
                if (!currTable.IsPartitioned)
                    fileGroups.AddFileGroup(currTable.FilestreamFileGroup);
                // The text filegroup is added whether or not the table is partitioned, unlike the
                // filestream one above, whose name is looked up as a partition scheme for
                // partitioned tables.
                fileGroups.AddFileGroup(currTable.TextFileGroup);

				// Then indexes.
                GrabFileGroups(fileGroups, currTable.Indexes);

                // And for the kicker, we also need our dependency to the full text index, if it has one.
                if (currTable.HasFullTextIndex)
                {
                    // The full-text key index follows the same rule as other indexes: only an
                    // unpartitioned one contributes a filegroup name.
                    Index keyIndex = currTable.KeyIndexForFullTextIndex;
                    if (null != keyIndex && !keyIndex.IsPartitioned)
                        fileGroups.AddFileGroup(keyIndex.FileGroupOrPartitionScheme);
                }
			}

			// Views are easier!
			foreach (View currView in database.Views)
			{
                GrabFileGroups(fileGroups, currView.Indexes);
			}

			// Catalogs.
			foreach (FullTextCatalog currCat in database.FullTextCatalogs)
			{
				fileGroups.AddFileGroup(currCat.FileGroup);
			}

			// Partition schemes. 
			foreach (PartitionScheme currScheme in database.PartitionSchemes)
			{
				fileGroups.AddFileGroups(currScheme.FileGroups);
			}

			// Queues, of course. Not default ones. Oh no.
			foreach (Queue currQueue in database.Queues)
				fileGroups.AddFileGroup(currQueue.FileGroup);
		}

        /// <summary>
        /// Collects the filegroup names, then wraps each one as its own catalogue object so that
        /// ConnectFileGroups can link tables, indexes and others to it.
        /// </summary>
        private void GrabFileGroups()
        {
            if (!Owner.Options.IncludeFileGroups) 
                return;
            GrabFileGroups(m_DatabaseWrapper.Database, m_FileGroups);

            // We need all of these filegroups added to our own managing thing.
            foreach (DVFileGroup group in m_FileGroups)
            {
				m_AllObjects.AddObject(m_WrapperFactory.CreateWrapper(group));
            }
        }
        #endregion

		/// <summary>
		/// Event notifications come from a manager built over the database rather than from a
		/// collection on Database. The manager kept here is what UpdateEventNotifications later
		/// compares against.
		/// </summary>
		private void GrabEventNotifications()
		{
			m_EventNotifications = new EventNotificationManager(m_DatabaseWrapper.Database, IsCaseSensitive == TriState.True);

			foreach (EventNotification eventNotification in m_EventNotifications)
				m_AllObjects.AddObject(m_WrapperFactory.CreateWrapper(eventNotification));
		}

        /// <summary>
        /// Wraps check constraints from tables and from user-defined table types, but only when
        /// IncludeCheckConstraints is on; ConnectCheckConstraints checks the same option.
        /// </summary>
        private void GrabCheckConstraints()
        {
            if (!Owner.Options.IncludeCheckConstraints)
                return;

            Database database = m_DatabaseWrapper.Database;

            // Go right ahead and add every single check constraint.
            foreach (Table table in database.Tables)
            {
                foreach (CheckConstraint check in table.CheckConstraints)
                {
                    m_AllObjects.AddObject(m_WrapperFactory.CreateWrapper(check));   
                }
            }

			// And now UDTs.
			foreach (UserDefinedType udt in database.UserDefinedTypes)
			{
				if (null != udt.TypeTable)
				{
					foreach (CheckConstraint check in udt.TypeTable.CheckConstraints)
					{
                        m_AllObjects.AddObject(m_WrapperFactory.CreateWrapper(check));   
                    }

				}
			}
		}
		#endregion SqlCompareObject grabbing.

		#region SqlCompareObject to IDependency conversion.

		/// <summary>
		/// Copies the engine's sysobject dependency graph into dependencies. Each shallow parent id
		/// P of object O becomes one dependency P to O, with wrappers attached only where the
		/// catalogue holds that id. For example, O = 20 with parents [10, 15] gives 10→20 and
		/// 15→20.
		/// </summary>
		private void SiphonSysObjectsDependencies<T>(IDatabaseObjects<T> objects) where T : IDatabaseObject
		{
			DependenciesGraph graph = m_DatabaseWrapper.Database.DependenciesGraph;
			foreach (T currObject in objects)
			{
				IDatabaseObject sqlcCurrObject = currObject;
				var withSysobjectId = sqlcCurrObject as ISysobjectIdentifiable;
				if (null == withSysobjectId)
					continue;

				int objectid = withSysobjectId.SysobjectID;

				// Hokay.
				IList dependencies = graph.GetShallowParents(objectid);
				// GetShallowParents may return null for an object with no recorded parents; that
				// object is then skipped.
				if (null != dependencies)
				{
					foreach (int parentSysObjectId in dependencies)
					{
						// The dependency is created from ids first, so it exists even when one or
						// both wrappers are missing. Pass 2's CleanUpDependencies later removes
						// any that end up with an empty end.
						DefaultDependency dependency = m_DependencyFactory.CreateDependency(parentSysObjectId, objectid) as DefaultDependency;
						IDatabaseObjectWrapper wrapper = m_AllObjects[parentSysObjectId];
						if (wrapper != null)
							dependency.SetSource(wrapper);

						wrapper = m_AllObjects[objectid];
						if (wrapper != null)
							dependency.SetTarget(wrapper);
					}
				}
			}
		}

		/// <summary>
		/// Siphons the graph for assemblies, defaults, functions, procedures, synonyms, tables and
		/// views. Only members with a sysobject id contribute.
		/// </summary>
		private void SiphonSysObjectsDependencies()
		{
			// Yeah, I know. This will be fast (tm)!
			Database database = m_DatabaseWrapper.Database;

			// First, get our system objects.
			SiphonSysObjectsDependencies(database.Assemblies);
			SiphonSysObjectsDependencies(database.Defaults);
			SiphonSysObjectsDependencies(database.Functions);
			SiphonSysObjectsDependencies(database.StoredProcedures);
			SiphonSysObjectsDependencies(database.Synonyms);
			SiphonSysObjectsDependencies(database.Tables);
			SiphonSysObjectsDependencies(database.Views);
		}

		/// <summary>
		/// Finds the one table or view that owns all of key's fields through m_FieldsToParents.
		/// Fields mapped to a user-defined type are ignored because the cast gives null. With no
		/// owner, or more than one, it throws InvalidOperationException. For example, fields A and
		/// B both in table T give [T], and T is returned.
		/// </summary>
		private ViewTableSuperClass FindSourceTable(ForeignKey key)
		{
			Fields fields = key.Fields;

			// We need every single distinct parent.
			IList parents = new ArrayList();
			// parents.Contains compares references, so two fields of one table count once.
			foreach (Field currField in fields)
			{
				ViewTableSuperClass viewTableParent = m_FieldsToParents[currField] as ViewTableSuperClass;
				if (viewTableParent == null || parents.Contains(viewTableParent))
					continue;
				parents.Add(viewTableParent);
			}

			// Lovely. Count them up!
			int parentCount = parents.Count;
			if (parentCount == 0)
				throw new InvalidOperationException(string.Format("No tables were found for foreign key {0}.", key.Name));
			if (parentCount > 1)
				throw new InvalidOperationException(string.Format("More than one matching table was found for foreign key {0}. Total: {1}.", key.Name, parentCount));

			// We know we've got a blinkin' awesome parent. Return it.
			return parents[0] as ViewTableSuperClass;
		}

		/// <summary>
		/// Replaces direct table-to-table edges with foreign-key edges. With IncludeForeignKeys on,
		/// each key gives source→key and key→referenced table; with it off, a single
		/// source→referenced edge. Every new edge must be fully resolved, or
		/// InvalidOperationException is thrown.
		/// </summary>
		private void ConnectForeignKeys()
		{
			// The type lookup may return null when the database has no foreign keys, and then
			// there is nothing to connect.
			IList foreignKeys = m_AllObjects[DependencyViewerObjectType.ForeignKey];
			if (null == foreignKeys)
				return;

			foreach (IDatabaseObjectWrapper currWrapper in foreignKeys)
			{
				ForeignKey currForeignKey = currWrapper.Object.Wrapped as ForeignKey;
				ViewTableSuperClass table = FindSourceTable(currForeignKey);
				IDatabaseObjectWrapper child = m_WrapperFactory[table];
				if (null == child)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for source table {0} when connecting foreign key {1}.", table.FullyQualifiedName, currForeignKey.Name));
				}
				
				IDatabaseObjectWrapper parent = m_WrapperFactory[currForeignKey.ReferencedTable];
				if (null == parent)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for target table {1} when connecting foreign key {1}.", currForeignKey.ReferencedTable.FullyQualifiedName, currForeignKey.Name));
				}

				// Now we need to remove our standard dependency to the Target.
				Dependencies outgoing = child.OutgoingDependencies;
				// Deletes every child-to-parent edge, removing it from both wrappers and from the
				// factory. With the option off, two keys from T to U each delete and recreate the
				// edge, leaving one T→U.
				while (outgoing.HasDependencyOnTarget(parent))
				{
					IDependency change = outgoing.GetDependencyOnTarget(parent);
					outgoing.Remove(change);
					parent.IncomingDependencies.Remove(change);

					// Just remove this bad boy from the existence.
					m_DependencyFactory.RemoveDependency(change);
				}

				// Now, our other guys.
				if (Owner.Options.IncludeForeignKeys)
				{
					// Hire me some more dependencies.
					IDependency dependency = m_DependencyFactory.CreateDependency(child, currWrapper);
					if (!dependency.IsFullyResolved)
						throw new InvalidOperationException(string.Format("Dependency from source table {0} to foreign key {1} should be fully resolved.", table.FullyQualifiedName, (currForeignKey.Name)));

					dependency = m_DependencyFactory.CreateDependency(currWrapper, parent);
					if (!dependency.IsFullyResolved)
						throw new InvalidOperationException(string.Format("Dependency from foreign key {0} to target table {1} should be fully resolved.", currForeignKey.Name, currForeignKey.ReferencedTable.FullyQualifiedName));
				}
                else
                {
                    // Hire me teh no FK dependency.
                    IDependency dependency = m_DependencyFactory.CreateDependency(child, parent);
                    if (!dependency.IsFullyResolved)
                        throw new InvalidOperationException(string.Format("Foreign key dependency from {0} to {1} (key name {2}) should be fully resolved.", table.FullyQualifiedName, currForeignKey.ReferencedTable.FullyQualifiedName, currForeignKey.Name));
                }
			}
		}

		/// <summary>
		/// Wires service→contract for each service using a contract, and contract→message type for
		/// each message usage.
		/// </summary>
		private void ConnectContracts()
		{
			foreach (Contract currContract in m_DatabaseWrapper.Database.Contracts)
			{
				IDatabaseObjectWrapper contractWrapper = m_WrapperFactory[currContract];
				if (null == contractWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for contract {0}.", currContract.FullyQualifiedName));
				}

				foreach (Service currService in currContract.Services)
				{
					IDatabaseObjectWrapper serviceWrapper = m_WrapperFactory[currService];
					if (null == serviceWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for service {0}.", currService.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(serviceWrapper, contractWrapper);
				}

				foreach (MessageUsage currUsage in currContract.Usages)
				{
					MessageType messageType = currUsage.MessageType;
					// A usage without a message type is skipped rather than treated as an error.
					if (null == messageType)
						continue;

					IDatabaseObjectWrapper messageTypeWrapper = m_WrapperFactory[messageType];
					if (null == messageTypeWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for message type '{0}'.", messageType.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(contractWrapper, messageTypeWrapper);
				}
			}
		}

		/// <summary>
		/// Adds DDL trigger edges to its CLR assembly and its EXECUTE AS user, throwing
		/// NullReferenceException for any missing wrapper.
		/// </summary>
		private void ConnectDdlTriggers()
		{
			foreach (DdlTrigger currTrigger in m_DatabaseWrapper.Database.DdlTriggers)
			{
				IDatabaseObjectWrapper triggerWrapper = m_WrapperFactory[currTrigger];
				if (null == triggerWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for DDL trigger {0}.", currTrigger.FullyQualifiedName));
				}
				
				// Trigger assembly.
                ClrAssembly assembly = currTrigger.Assembly;
				if (null != assembly)
				{
					IDatabaseObjectWrapper parentWrapper = m_WrapperFactory[assembly];
					if (null == parentWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for assembly {0} associated with DDL trigger {1}.", assembly.FullyQualifiedName, currTrigger.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(triggerWrapper, parentWrapper);
				}

				// Trigger user.
                User user = currTrigger.ExecuteAs;
				if (null != user)
				{
					IDatabaseObjectWrapper parentWrapper = m_WrapperFactory[user];
					if (null == parentWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for user {0} associated with DDL trigger {1}.", user.FullyQualifiedName, currTrigger.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(triggerWrapper, parentWrapper);
				}
			}
		}

		/// <summary>
		/// Each full-text catalog gets an edge to every view and table it indexes.
		/// </summary>
		private void ConnectFullTextCatalogs()
		{
			foreach (FullTextCatalog currCatalog in m_DatabaseWrapper.Database.FullTextCatalogs)
			{
				IDatabaseObjectWrapper catalogWrapper = m_WrapperFactory[currCatalog];
				if (null == catalogWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for catalog {0}.", currCatalog.FullyQualifiedName));
				}

				foreach (ViewTableSuperClass currTable in currCatalog.ViewsAndTables)
				{
					IDatabaseObjectWrapper tableWrapper = m_WrapperFactory[currTable];
					if (null == tableWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for table {0} referenced by catalog {1}.", currTable.FullyQualifiedName, currCatalog.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(catalogWrapper, tableWrapper);
				}
			}
		}

	    /// <summary>
	    /// Adds an edge from each table or view to its full-text stoplist.
	    /// </summary>
	    private void ConnectFullTextStoplists()
	    {
	        Database database = m_DatabaseWrapper.Database;

	        foreach (Table table in database.Tables)
	        {
	            ConnectFullTextStoplists(table);
	        }

	        foreach (View view in database.Views)
	        {
	            ConnectFullTextStoplists(view);
	        }
	    }

	    /// <summary>
	    /// The stoplist lookup has no null check, unlike most Connect methods.
	    /// </summary>
	    private void ConnectFullTextStoplists(ViewTableSuperClass vt)
	    {
	        FullTextStoplist stoplist = vt.FullTextStoplist;
            if (null != stoplist)
            {
                IDatabaseObjectWrapper parent = m_WrapperFactory[vt];
                IDatabaseObjectWrapper child = m_WrapperFactory[stoplist];
                m_DependencyFactory.CreateDependency(parent, child);
            }
	    }

        /// <summary>
        /// A message type validated by an XML schema collection depends on that collection.
        /// </summary>
        private void ConnectMessageTypes()
        {
			foreach (MessageType currType in m_DatabaseWrapper.Database.MessageTypes)
			{
				IDatabaseObjectWrapper typeWrapper = m_WrapperFactory[currType];
				if (null == typeWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for message type {0}.", currType.FullyQualifiedName));
				}

			    XmlSchemaCollection collection = currType.XmlCollection;
				if (null != collection)
				{
					IDatabaseObjectWrapper collectionWrapper = m_WrapperFactory[collection];
					if (null == collectionWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for XML collection {0} associated with message type {1}.", collection.FullyQualifiedName, currType.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(typeWrapper, collectionWrapper);
				}
			}
        }


		/// <summary>
		/// For each partitioned index, finds partition scheme wrappers by the name held in
		/// FileGroupOrPartitionScheme and adds an index→scheme edge to every match. Unpartitioned
		/// indexes are handled by ConnectFileGroups instead.
		/// </summary>
		private void ConnectIndexesToPartitionSchemes(Indexes indexes)
		{
			foreach (Index index in indexes)
			{
				if (!index.IsPartitioned)
					continue;

				IDatabaseObjectWrapper indexWrapper = m_WrapperFactory[index];
				if (null == indexWrapper)
					throw new NullReferenceException(string.Format("Cannot find wrapper for index '{0}'.", index.Name));

				// See if we can dig up the partition scheme.
				IList schemeMatches = m_AllObjects[DependencyViewerObjectType.PartitionScheme, index.FileGroupOrPartitionScheme];
				// The name lookup can return null or several wrappers, and every match gets an
				// edge.
				if (null != schemeMatches)
				{
					foreach (IDatabaseObjectWrapper partitionscheme in schemeMatches)
					{
						m_DependencyFactory.CreateDependency(indexWrapper, partitionscheme);
					}
				}
			}
		}

		/// <summary>
		/// Links partitioned indexes of tables and views, partitioned full-text key indexes, and
		/// partitioned tables to their schemes.
		/// </summary>
		private void ConnectTablesAndIndexesToPartitionSchemes()
		{
			Database database = m_DatabaseWrapper.Database;

			foreach (Table table in database.Tables)
			{
				// Find partitioned indices.
				ConnectIndexesToPartitionSchemes(table.Indexes);

				// And text (any houd as in the full text).
				if (table.HasFullTextIndex)
				{
					Index index = table.KeyIndexForFullTextIndex;
					if (null != index && index.IsPartitioned)
					{
						IDatabaseObjectWrapper indexWrapper = m_WrapperFactory[index];
						if (null == indexWrapper)
							throw new NullReferenceException(string.Format("Cannot find wrapper for full text index '{0}'.", index.Name));

						// See if we can dig up the partition scheme.
						IList schemeMatches = m_AllObjects[DependencyViewerObjectType.PartitionScheme, index.FileGroupOrPartitionScheme];
						if (null != schemeMatches)
						{
							foreach (IDatabaseObjectWrapper partitionscheme in schemeMatches)
							{
								m_DependencyFactory.CreateDependency(indexWrapper, partitionscheme);
							}
						}
					}
				}

				// And for the kicker, the table has to connect up to a partition scheme too.
				IDatabaseObjectWrapper tableWrapper = m_WrapperFactory[table];
				// A partitioned table depends on its own PartitionScheme and, when it has a
				// filestream setting, on any scheme with that name, because such a table keeps a
				// scheme name there.
				if (table.IsPartitioned)
				{
					m_DependencyFactory.CreateDependency(tableWrapper, m_WrapperFactory[table.PartitionScheme]);

					// And lastly, a filestream FG.
					if (table.FilestreamFileGroup != null)
					{
						IList schemeMatches = m_AllObjects[DependencyViewerObjectType.PartitionScheme, table.FilestreamFileGroup];
						if (null != schemeMatches)
						{
							foreach (IDatabaseObjectWrapper partitionscheme in schemeMatches)
							{
								m_DependencyFactory.CreateDependency(tableWrapper, partitionscheme);
							}
						}
					}
				}
			}

			// And now views.
			foreach (View view in database.Views)
			{
				// Find indices.
				ConnectIndexesToPartitionSchemes(view.Indexes);
			}
		}

		/// <summary>
		/// Links each scheme to its partition function, then hands off to the table and index pass.
		/// </summary>
		private void ConnectPartitionSchemes()
		{
			foreach (PartitionScheme scheme in m_DatabaseWrapper.Database.PartitionSchemes)
			{
				IDatabaseObjectWrapper schemeWrapper = m_WrapperFactory[scheme];

				// First, connect it to the Function it directly refers to.
			    PartitionFunction function = scheme.Function;
				if (null != function)
				{
					IDatabaseObjectWrapper functionWrapper = m_WrapperFactory[function];
					if (null == functionWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for function {0} associated with partition scheme {1}.", function.FullyQualifiedName, scheme.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(schemeWrapper, functionWrapper);
				}
			}

			// Then we need to go and find our Indices.
			ConnectTablesAndIndexesToPartitionSchemes();
		}

		/// <summary>
		/// Each queue gets three kinds of edges: notification→queue, queue→EXECUTE AS user, and
		/// service→queue.
		/// </summary>
		private void ConnectQueues()
		{
			foreach (Queue queue in m_DatabaseWrapper.Database.Queues)
			{
				IDatabaseObjectWrapper queueWrapper = m_WrapperFactory[queue];
				if (null == queueWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for queue {0}.", queue.FullyQualifiedName));
				}

				// Associated event notifications.
				foreach (EventNotification notification in queue.EventNotifications)
				{
					IDatabaseObjectWrapper notificationWrapper = m_WrapperFactory[notification];
					if (null == notificationWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for event notification {0} associated with queue {1}.", notification.FullyQualifiedName, queue.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(notificationWrapper, queueWrapper);
				}

				// Queue user.
                User user = queue.ExecuteAs;
                if (null != user)
				{
					IDatabaseObjectWrapper userWrapper = m_WrapperFactory[user];
					if (null == userWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for user {0} associated with queue {1}.", user.FullyQualifiedName, queue.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(queueWrapper, userWrapper);
				}

				// And really, really lastly, the queue can connect to services as well.
				foreach (Service service in queue.Services)
				{
					IDatabaseObjectWrapper serviceWrapper = m_WrapperFactory[service];
					if (null == serviceWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for service {0} associated with queue {1}.", service.FullyQualifiedName, queue.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(serviceWrapper, queueWrapper);
				}
			}
		}

		/// <summary>
		/// Each role depends on every schema named by its default schema and on each of its
		/// members.
		/// </summary>
		private void ConnectRoles()
		{
			foreach (Role role in m_DatabaseWrapper.Database.Roles)
			{
				IDatabaseObjectWrapper roleWrapper = m_WrapperFactory[role];
				if (null == roleWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for role {0}.", role.FullyQualifiedName));
				}

				// Default schema.
				string defaultSchemaName = role.DefaultSchema;
				if (null != defaultSchemaName)
				{
					// The name lookup returns wrappers; each is unwrapped to its Schema and looked
					// up again through the factory, so the edge targets the factory's wrapper for
					// that schema.
					IList schemas = m_AllObjects[DependencyViewerObjectType.Schema, defaultSchemaName];
					// Math.
					foreach (IDatabaseObjectWrapper schemaWrapper in schemas)
					{
						Schema schema = schemaWrapper.Object.Wrapped as Schema;
						m_DependencyFactory.CreateDependency(roleWrapper, m_WrapperFactory[schema]);
					}
				}

				// Each and every member is here.
				foreach (IDatabaseObject member in role.Members)
				{
					// The member wrapper is not null-checked here.
					m_DependencyFactory.CreateDependency(roleWrapper, m_WrapperFactory[member]);
				}
			}
		}

		/// <summary>
		/// Adds an edge from each event notification on a service to that service.
		/// </summary>
		private void ConnectServices()
		{
			foreach (Service service in m_DatabaseWrapper.Database.Services)
			{
				IDatabaseObjectWrapper serviceWrapper = m_WrapperFactory[service];
				if (null == serviceWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for service {0}.", service.FullyQualifiedName));
				}

				foreach (EventNotification notification in service.EventNotifications)
				{
					IDatabaseObjectWrapper notificationWrapper = m_WrapperFactory[notification];
					if (null == notificationWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for event notification {0} associated with service {1}.", notification.FullyQualifiedName, service.FullyQualifiedName));
					}
				
					m_DependencyFactory.CreateDependency(notificationWrapper, serviceWrapper);
				}
			}
		}

		/// <summary>
		/// Adds sourceWrapper→match for every catalogue wrapper of the given type and name. A null
		/// name adds nothing.
		/// </summary>
		private void CreateDependencies(DependencyViewerObjectType type, string name, IDatabaseObjectWrapper sourceWrapper)
		{
			if (null == name)
				return;

			foreach (IDatabaseObjectWrapper wrapper in m_AllObjects[type, name])
			{
				m_DependencyFactory.CreateDependency(sourceWrapper, wrapper);
			}
		}

		/// <summary>
		/// Users are linked to their asymmetric key, certificate and default schema, matched by
		/// name. It is skipped entirely when IncludeUsers is off.
		/// </summary>
		private void ConnectUsers()
		{
			// We can safely quit if we haven't loaded users in.
			if (!Owner.Options.IncludeUsers)
				return;

			foreach (User user in m_DatabaseWrapper.Database.Users)
			{
				IDatabaseObjectWrapper userWrapper = m_WrapperFactory[user];
				if (null == userWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for user {0}.", user.FullyQualifiedName));
				}

				// Connect user to its AK/Cert.
				CreateDependencies(DependencyViewerObjectType.AsymmetricKey, user.AsymmetricKey, userWrapper);
				CreateDependencies(DependencyViewerObjectType.Certificate, user.Certificate, userWrapper);

				// And its default schema.
				CreateDependencies(DependencyViewerObjectType.Schema, user.DefaultSchema, userWrapper);
			}
		}

	    /// <summary>
	    /// Lazy iterator: nothing is read until enumeration starts, and it yields only types that
	    /// have a TypeTable.
	    /// </summary>
	    private IEnumerable<UserDefinedType> TableTypes()
	    {
            KeyedCollection<UserDefinedType> udtCollection = m_DatabaseWrapper.Database.UserDefinedTypes;
	        foreach (UserDefinedType udt in udtCollection)
	        {
	            if (null != udt.TypeTable)
	                yield return udt;
	        }
	    }

	    /// <summary>
	    /// Each user-defined type depends on its CLR assembly, its bound default and its bound rule
	    /// when present, throwing NullReferenceException for any missing wrapper.
	    /// </summary>
	    private void ConnectUserDefinedTypes()
		{
			foreach (UserDefinedType udt in m_DatabaseWrapper.Database.UserDefinedTypes)
			{
				IDatabaseObjectWrapper udtWrapper = m_WrapperFactory[udt];
				if (null == udtWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for user-defined type {0}.", udt.FullyQualifiedName));
				}

				// Assembly.
                ClrAssembly assembly = udt.Assembly;
				if (null != assembly)
				{
					IDatabaseObjectWrapper assemblyWrapper = m_WrapperFactory[assembly];
					if (null == assemblyWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for assembly {0} associated with user-defined type {1}.", assembly.FullyQualifiedName, udt.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(udtWrapper, assemblyWrapper);
				}

				// Default.
                Default defaultObj = udt.Default;
				if (null != defaultObj)
				{
					IDatabaseObjectWrapper defaultWrapper = m_WrapperFactory[defaultObj];
					if (null == defaultWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for default {0} associated with user-defined type {1}.", defaultObj.FullyQualifiedName, udt.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(udtWrapper, defaultWrapper);
				}

				// Rule.
                Rule rule = udt.Rule;
				if (null != rule)
				{
					IDatabaseObjectWrapper ruleWrapper = m_WrapperFactory[rule];
					if (null == ruleWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for rule {0} associated with user-defined type {1}.", rule.FullyQualifiedName, udt.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(udtWrapper, ruleWrapper);
				}
			}
		}

		/// <summary>
		/// Only parameters whose SqlType is Udt or TableType produce edges. They match user-defined
		/// types by TypeName alone, ignoring schema, so two same-named types in different schemas
		/// both get edges. A null parameter is ignored.
		/// </summary>
		private void ConnectFuncProcParameter(IDatabaseObjectWrapper functionWrapper, Parameter parm)
		{
			if (null == parm)
				return;

			SqlType type = parm.SqlType;
			if (type == SqlType.Udt || type == SqlType.TableType)
			{
				IList udts = m_AllObjects[DependencyViewerObjectType.UserDefinedType, parm.TypeName];
				if (null != udts)
				{
					foreach (IDatabaseObjectWrapper udt in udts)
					{
						m_DependencyFactory.CreateDependency(functionWrapper, udt);
					}
				}
			}
		}

		/// <summary>
		/// Links functions to their CLR assembly (only for CLR functions), their EXECUTE AS user, a
		/// user-defined return type and user-defined parameter types.
		/// </summary>
		private void ConnectFunctions()
		{
			foreach (Function function in m_DatabaseWrapper.Database.Functions)
			{
				IDatabaseObjectWrapper functionWrapper = m_WrapperFactory[function];
				if (null == functionWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for function '{0}'.", function.FullyQualifiedName));
				}

				// Assemblies.
				if (function.CLRObject)
				{
                    ClrAssembly assembly = function.Assembly;
		            if (null != assembly)
		            {
						IDatabaseObjectWrapper assemblyWrapper = m_WrapperFactory[assembly];
			            if (null == assemblyWrapper)
			            {
							throw new NullReferenceException(string.Format("Unable to find wrapper for CLR assembly '{0}'.", assembly.FullyQualifiedName));
			            }
			            
			            m_DependencyFactory.CreateDependency(functionWrapper, assemblyWrapper);
		            }
				}

				// User.
                User user = function.ExecuteAs;
		        if (null != user)
		        {
					IDatabaseObjectWrapper userWrapper = m_WrapperFactory[user];
			        if (null == userWrapper)
			        {
						throw new NullReferenceException(string.Format("Unable to find wrapper for user '{0}'.", user.FullyQualifiedName));
					}
			        
			        m_DependencyFactory.CreateDependency(functionWrapper, userWrapper);
				}

				// The thing returns!
			    if (null == function.ReturnFields || function.ReturnFields.Count == 0)
			    {
			        // Only a function with no ReturnFields has its return parameter checked.
			        // Table-returning functions' fields are in m_FieldsToParents and are linked by
			        // ConnectFieldsToUserDefinedTypes.
			        ConnectFuncProcParameter(functionWrapper, function.ReturnParameter);
			    }

				// As do our params.
				foreach (Parameter parm in function.Parameters)
				{
                    ConnectFuncProcParameter(functionWrapper, parm);
				}
			}
		}

		/// <summary>
		/// The same as ConnectFunctions without the return check: assembly for CLR procedures,
		/// EXECUTE AS user, and user-defined parameter types.
		/// </summary>
		private void ConnectStoredProcedures()
		{
			foreach (StoredProcedure procedure in m_DatabaseWrapper.Database.StoredProcedures)
			{
				IDatabaseObjectWrapper procWrapper = m_WrapperFactory[procedure];
				if (null == procWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for stored procedure '{0}'.", procedure.FullyQualifiedName));
				}

				// Assemblies.
				if (procedure.CLRObject)
				{
                    ClrAssembly assembly = procedure.Assembly;
		            if (null != assembly)
		            {
						IDatabaseObjectWrapper assemblyWrapper = m_WrapperFactory[assembly];
			            if (null == assemblyWrapper)
			            {
							throw new NullReferenceException(string.Format("Unable to find wrapper for CLR assembly '{0}'.", assembly.FullyQualifiedName));
			            }
			            
			            m_DependencyFactory.CreateDependency(procWrapper, assemblyWrapper);
		            }
				}

				// User.
                User user = procedure.ExecuteAs;
		        if (null != user)
		        {
					IDatabaseObjectWrapper userWrapper = m_WrapperFactory[user];
			        if (null == userWrapper)
			        {
						throw new NullReferenceException(string.Format("Unable to find wrapper for user '{0}'.", user.FullyQualifiedName));
					}
			        
			        m_DependencyFactory.CreateDependency(procWrapper, userWrapper);
				}

				// As do our params.
				foreach (Parameter parm in procedure.Parameters)
				{
                    ConnectFuncProcParameter(procWrapper, parm);
				}
			}
		}

		/// <summary>
		/// For each XML schema collection, adds edges from the owners of its dependent fields, and
		/// from its dependent functions and procedures, to the collection.
		/// </summary>
		private void ConnectXmlSchemaCollections()
		{
			foreach (XmlSchemaCollection collection in m_DatabaseWrapper.Database.XmlSchemaCollections)
			{
				IDatabaseObjectWrapper collectionWrapper = m_WrapperFactory[collection];
				if (null == collectionWrapper)
				{
					throw new NullReferenceException(string.Format("Unable to find wrapper for XML schema collection {0}.", collection.FullyQualifiedName));
				}

				// Fields.
				foreach (Field field in collection.DependentFields)
				{
					// The field's owner may be a table, view, user-defined type or function; the
					// edge starts from that owner's wrapper.
					IDatabaseObject parentObj = m_FieldsToParents[field];
					if (null == parentObj)
					{
						throw new NullReferenceException(string.Format("Unable to find functino for field {0}.", field.Name));
					}
					
					m_DependencyFactory.CreateDependency(m_WrapperFactory[parentObj], collectionWrapper);
				}

				// Functions.
				foreach (Function function in collection.DependentFunctions)
				{
					IDatabaseObjectWrapper functionWrapper = m_WrapperFactory[function];
					if (null == functionWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for function {0} associated with XML schema collection {1}.", function.FullyQualifiedName, collection.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(functionWrapper, collectionWrapper);
				}

				// Stored procedures.
				foreach (StoredProcedure proc in collection.DependentStoredProcedures)
				{
					IDatabaseObjectWrapper procWrapper = m_WrapperFactory[proc];
					if (null == procWrapper)
					{
						throw new NullReferenceException(string.Format("Unable to find wrapper for stored procedure {0} associated with XML schema collection {1}.", proc.FullyQualifiedName, collection.FullyQualifiedName));
					}

					m_DependencyFactory.CreateDependency(procWrapper, collectionWrapper);
				}
			}
		}

		/// <summary>
		/// Check constraints depend on their table. Those on a table type depend on the
		/// user-defined type, matching how ConnectFieldsToUserDefinedTypes maps type-table fields.
		/// </summary>
		private void ConnectCheckConstraints()
		{
			if (!Owner.Options.IncludeCheckConstraints)
				return;

			Database database = m_DatabaseWrapper.Database;
			foreach (Table table in database.Tables)
			{
				foreach (CheckConstraint check in table.CheckConstraints)
				{
                    m_DependencyFactory.CreateDependency(m_WrapperFactory[check], m_WrapperFactory[table]);
				}
			}

			// UDTs also.
			foreach (UserDefinedType udt in database.UserDefinedTypes)
			{
				if (null != udt.TypeTable)
				{
					foreach (CheckConstraint check in udt.TypeTable.CheckConstraints)
					{
                        m_DependencyFactory.CreateDependency(m_WrapperFactory[check], m_WrapperFactory[udt]);
					}

				}
			}
		}

		/// <summary>
		/// Links catalogs, unpartitioned indexes, partition schemes, queues and tables to the
		/// filegroup wrappers named by their settings. m_FileGroups turns each name into a
		/// DVFileGroup, which the factory then maps to its wrapper.
		/// </summary>
		private void ConnectFileGroups()
		{
            try
            {
                if (!Owner.Options.IncludeFileGroups) 
                    return;

				Database database = m_DatabaseWrapper.Database;

				// ArgleBargle.
				foreach (FullTextCatalog catalog in database.FullTextCatalogs)
				{
					string fgname = catalog.FileGroup;
					if (null != fgname)
						m_DependencyFactory.CreateDependency(m_WrapperFactory[catalog], m_WrapperFactory[m_FileGroups[fgname]]);
				}

				// Indexes.
				foreach (IDatabaseObjectWrapper currIndex in m_AllObjects[DependencyViewerObjectType.Index])
				{
					Index index = currIndex.Object.Wrapped as Index;
					// Partitioned indexes are skipped for the same reason GrabFileGroups skips
					// them: their setting names a scheme, not a filegroup.
					if (index.IsPartitioned)
						continue;
					string fgname = index.FileGroupOrPartitionScheme;
					if (null != fgname)
						m_DependencyFactory.CreateDependency(currIndex, m_WrapperFactory[m_FileGroups[fgname]]);
				}

				// Partition schemes
				foreach (PartitionScheme scheme in database.PartitionSchemes)
				{
					// A partition scheme spreads over several filegroups and depends on each one.
					foreach (string fgname in scheme.FileGroups)
						m_DependencyFactory.CreateDependency(m_WrapperFactory[scheme], m_WrapperFactory[m_FileGroups[fgname]]);
				}

				// Queues. :P
				foreach (Queue queue in database.Queues)
				{
					string fgname = queue.FileGroup;
					if (null != fgname)
						m_DependencyFactory.CreateDependency(m_WrapperFactory[queue], m_WrapperFactory[m_FileGroups[fgname]]);
				}

				// Tables for dag hammer! Tsk.
				foreach (Table table in database.Tables)
				{
					string fgname = table.FileGroup;
					if (null != fgname)
						m_DependencyFactory.CreateDependency(m_WrapperFactory[table], m_WrapperFactory[m_FileGroups[fgname]]);

					// Partitioned tables do not have their own filegroup.
					if (!table.IsPartitioned)
					{
						// As in GrabFileGroups, the filestream name of a partitioned table is a
						// scheme, so it is only linked here for unpartitioned tables.
						fgname = table.FilestreamFileGroup;
						if (null != fgname)
							m_DependencyFactory.CreateDependency(m_WrapperFactory[table], m_WrapperFactory[m_FileGroups[fgname]]);
					}

					fgname = table.TextFileGroup;
					if (null != fgname)
						m_DependencyFactory.CreateDependency(m_WrapperFactory[table], m_WrapperFactory[m_FileGroups[fgname]]);
				}
			}
			catch (Exception) 
			{
				throw;
			}
		}

        /// <summary>
        /// The field's owner depends on the field's default. It is skipped when IncludeDefaults is
        /// off, the same option that decides whether defaults are wrapped at all.
        /// </summary>
        private void ConnectFieldsToDefaults()
        {
            if (!Owner.Options.IncludeDefaults)
                return;

            foreach (Field field in m_FieldsToParents.Fields)
            {
                Default fieldDefault = field.Default;
                if (fieldDefault != null)
                    m_DependencyFactory.CreateDependency(m_WrapperFactory[m_FieldsToParents[field]], m_WrapperFactory[fieldDefault]);
            }
        }

        /// <summary>
        /// The field's owner depends on the field's bound rule, with no option check.
        /// </summary>
        private void ConnectFieldsToRules()
		{
			foreach (Field field in m_FieldsToParents.Fields)
			{
				Rule rule = field.Rule;
				if (rule != null)
					m_DependencyFactory.CreateDependency(m_WrapperFactory[m_FieldsToParents[field]], m_WrapperFactory[rule]);
			}
		}

		/// <summary>
		/// For each field of a user-defined or table type, adds owner→type edges for catalogue
		/// types with the field's TypeName, filtered by schema.
		/// </summary>
		private void ConnectFieldsToUserDefinedTypes()
		{
			foreach (Field field in m_FieldsToParents.Fields)
			{
                SqlType type = field.SqlType;
                if (type == SqlType.Udt || type == SqlType.TableType)
				{
					IList udts = m_AllObjects[DependencyViewerObjectType.UserDefinedType, field.TypeName];
					if (null != udts)
					{
						// If we have one matching the schema name - use that one!

						string fieldSchemaName = field.TypeSchemaName;
						foreach (IDatabaseObjectWrapper udt in udts)
						{
							string udtOwner = null;
							if (udt.HasOwner)
								udtOwner = udt.Owner;

							// A candidate is kept when either schema is unknown or the two are
							// equal under ordinal string comparison. For example, type dbo.Phone
							// with candidates in dbo and sales keeps only dbo; with no field
							// schema, both are kept.
							if (fieldSchemaName == null || udtOwner == null || fieldSchemaName == udtOwner)
							{
								IDatabaseObject parentObj = m_FieldsToParents[field];
								if (null != parentObj)
									m_DependencyFactory.CreateDependency(m_WrapperFactory[parentObj], udt);

							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Owner edges are inferred by name, since objects carry only an owner string. Each object
		/// depends on the schemas with that name, or on the same-named users when no schema
		/// matches. Check constraints, indexes and foreign keys are excluded because they already
		/// depend on their table.
		/// </summary>
		private void ConnectOwnerDependencies()
		{
			if (!Owner.Options.IncludeOwnerDependencies)
				return;

			// For every single object, we need to check if it can have an owner.
			// Using db2db this is a little difficult as they don't have an owner property,
			// so we see if there's anyone with the same name as our supposed 'owner'. 
			// If there is, we add it as a dependency.
			foreach (object currObject in m_WrapperFactory.SqlCompareObjects)
			{
			    var sqlcCurrObject = currObject as IDatabaseObject;
			    if (null == sqlcCurrObject)
			        continue;

			    // Objects with no owner cannot be linked, so they are skipped.
			    if (!sqlcCurrObject.HasOwner())
			        continue;

			    // These are childed by tables and so count as owned, they will instead depend on tables.
			    if (sqlcCurrObject is CheckConstraint || sqlcCurrObject is Index || sqlcCurrObject is ForeignKey)
			        continue;

			    // Who owns this? Not FQN.
			    string ownerName = sqlcCurrObject.Owner;

			    // Ah. Find matches.
			    IList inGeneral = m_AllObjects[DependencyViewerObjectType.Schema, ownerName];
			    // Users are consulted only when the schema lookup gives null or an empty list.
			    if (null == inGeneral || inGeneral.Count == 0)
			        inGeneral = m_AllObjects[DependencyViewerObjectType.User, ownerName];

			    // Math!
			    if (null != inGeneral)
			    {
			        foreach (IDatabaseObjectWrapper currOwner in inGeneral)
			        {
			            m_DependencyFactory.CreateDependency(m_WrapperFactory[currObject], currOwner);
			        }
			    }
			}
		}
		#endregion SqlCompareObject to IDependency.

		/// <summary>
		/// Passes on status only when it comes from the current database wrapper, so events from
		/// another wrapper in the shared cache are ignored.
		/// </summary>
		private void HandleDatabaseStatus(object sender, StatusEventArgs args)
		{
			// We want it if it is for our database.
			if (sender != m_DatabaseWrapper)
				return;

			// Pass it through.
			OnStatus(args.Message, args.Percentage);
		}

		#region Parsed disambiguation.
		/// <summary>
		/// Removes every dependency that lacks both an object and a name at its source, or lacks
		/// both at its target. Iterating from the end means RemoveAt never shifts an entry not yet
		/// visited; removing index 2, then 0, leaves the old index 1 untouched in between.
		/// </summary>
		private void CleanUpDependencies(Dependencies dependencies)
		{
			for (int curr = dependencies.Count - 1; curr >= 0; curr--)
			{
				IDependency match = dependencies[curr];
				if ((null != match.Source || null != match.SourceName) && (null != match.Target || null != match.TargetName)) continue;
				dependencies.RemoveAt(curr);
			}
		}

		/// <summary>
		/// Cleans both the incoming and outgoing lists of every wrapper. An edge held in two lists
		/// is checked in each.
		/// </summary>
		private void CleanUpDependencies()
		{
			foreach (IDatabaseObjectWrapper currWrapper in DatabaseObjects)
			{
				// Clean up incoming.
				CleanUpDependencies(currWrapper.IncomingDependencies);

				// Clean up outgoing.
				CleanUpDependencies(currWrapper.OutgoingDependencies);
			}
		}

		/// <summary>
		/// Links service bindings to their remote service, and also to the object named by the
		/// service's name combined with the binding's user name. Both names go through
		/// ProcessParsedDependency without deferral.
		/// </summary>
		private void ConnectServiceBindings()
		{
            bool caseSensitive = IsCaseSensitive == TriState.True;

            foreach (ServiceBinding binding in m_DatabaseWrapper.Database.ServiceBindings)
            {
                IDatabaseObjectWrapper bindingWrapper = m_WrapperFactory[binding];
                if (null == bindingWrapper)
                    continue;

                string serviceName = binding.RemoteService;
                if (null == serviceName)
                    continue;

                // ProcessParsedDependency already adds edges for permitted matches. Only
                // single-part names return a non-empty collection here, so the loop below only
                // runs for those.
                ICollection wrappedMatches = ProcessParsedDependency(bindingWrapper, serviceName, false);

                string userName = binding.UserName;
                // The user name is parsed once, with the database's case sensitivity, and reused
                // for every service match.
                DatabaseObjectName userNameWrapped = null == userName ? null : new DatabaseObjectName(userName, caseSensitive);

                foreach (IDatabaseObjectWrapper serviceWrapper in wrappedMatches)
                {
                    m_DependencyFactory.CreateDependency(bindingWrapper, serviceWrapper);

                    if (null != userName)
                    {
                        // Grab.
                        DatabaseObjectName serviceNameWrapper = serviceWrapper.QualifiedName;
                        // Falls back to the server-qualified name when the wrapper has no
                        // qualified name, so DatabaseObjectName.Combine always has a service name
                        // to work with.
                        if (null == serviceNameWrapper)
                            serviceNameWrapper = new DatabaseObjectName(serviceWrapper.ServerQualifiedName, caseSensitive);

                        // Combine.
                        DatabaseObjectName combined = DatabaseObjectName.Combine(serviceNameWrapper, userNameWrapped, caseSensitive);

                        // In like sin.
                        ICollection userMatches = ProcessParsedDependency(bindingWrapper, combined.ToString(), false);
                        foreach (IDatabaseObjectWrapper userWrapper in userMatches)
                        {
                            m_DependencyFactory.CreateDependency(bindingWrapper, userWrapper);
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Resolves one referenced name without deferral and adds source→match for each returned
        /// wrapper. A null name is ignored.
        /// </summary>
        private void ConnectReferencedObjects(IDatabaseObjectWrapper sourceObject, string referencedName)
        {
            if (null == referencedName)
                return;

            ICollection wrappedMatches = ProcessParsedDependency(sourceObject, referencedName, false);
            foreach (IDatabaseObjectWrapper wrap in wrappedMatches)
            {
                m_DependencyFactory.CreateDependency(sourceObject, wrap);
            }
        }

		/// <summary>
		/// The manager is rebuilt from the current database, and notifications without a wrapper
		/// are skipped before their target service name is resolved.
		/// </summary>
		private void ConnectEventNotifications()
		{
			m_EventNotifications = new EventNotificationManager(m_DatabaseWrapper.Database, IsCaseSensitive == TriState.True);
			foreach (EventNotification eventNotification in m_EventNotifications)
			{
				IDatabaseObjectWrapper wrap = m_WrapperFactory[eventNotification];
				if (null != wrap)
					ConnectReferencedObjects(wrap, eventNotification.ServiceName);	
			}
		}

		private void ConnectRoutes()
		{
			foreach (Route route in m_DatabaseWrapper.Database.Routes)
			{
				IDatabaseObjectWrapper wrap = m_WrapperFactory[route];
				if (null != wrap)
					ConnectReferencedObjects(wrap, route.RemoteServiceName);	
			}
		}

		private void ConnectSynonyms()
		{
			foreach (Synonym synonym in m_DatabaseWrapper.Database.Synonyms)
			{
				IDatabaseObjectWrapper wrap = m_WrapperFactory[synonym];
				if (null != wrap)
					ConnectReferencedObjects(wrap, synonym.ReferencedName);	
			}
		}

		private void ConnectQueuesToActivationProcedures()
		{
			foreach (Queue queue in m_DatabaseWrapper.Database.Queues)
			{
				IDatabaseObjectWrapper wrap = m_WrapperFactory[queue];
				if (null != wrap)
					ConnectReferencedObjects(wrap, queue.ActivationProcedure);	
			}
		}

		/// <summary>
		/// True when source reaches target through a foreign key: source→FK→target, with both ends
		/// tables. For example, Orders→FK_Orders_Customers→Customers makes a parsed reference from
		/// Orders to Customers redundant.
		/// </summary>
		private bool ForeignKeyRelationshipExist(IDatabaseObjectWrapper source, IDatabaseObjectWrapper target)
		{
			// We only work on tables.
			if (source.ObjectType != DependencyViewerObjectType.Table || target.ObjectType != DependencyViewerObjectType.Table)
				return false;

			// Just search throug!
			foreach (IDependency firstLevel in source.OutgoingDependencies)
			{
				IDatabaseObjectWrapper targ = firstLevel.Target;
				if (null == targ)
					continue;

				// Only first-level edges into foreign-key wrappers are followed; other edges
				// cannot be part of a foreign-key chain.
				if (targ.ObjectType != DependencyViewerObjectType.ForeignKey)
					continue;

				foreach (IDependency foreignOutgoing in targ.OutgoingDependencies)
				{
					// Ooooo.
					if (target == foreignOutgoing.Target)
						return true;
				}
			}

			// Znozx!
			return false;
		}

		/// <summary>
		/// Only an edge from an object to itself with both ends of the given type counts.
		/// </summary>
		private bool IsObjectTypeSelfReference(DependencyViewerObjectType type, IDatabaseObjectWrapper source, IDatabaseObjectWrapper target)
		{
			return (source == target && source.ObjectType == type && target.ObjectType == type);
		}

		private bool IsSchemaSelfReference(IDatabaseObjectWrapper source, IDatabaseObjectWrapper target)
		{
			return IsObjectTypeSelfReference(DependencyViewerObjectType.Schema, source, target);
		}

		private bool IsTriggerSelfReference(IDatabaseObjectWrapper source, IDatabaseObjectWrapper target)
		{
			return IsObjectTypeSelfReference(DependencyViewerObjectType.Trigger, source, target);
		}

		/// <summary>
		/// A parsed edge is dropped when a foreign-key chain already connects the two tables, or
		/// when a schema or trigger refers to itself.
		/// </summary>
		private bool IsDependencyPermitted(IDatabaseObjectWrapper source, IDatabaseObjectWrapper target)
		{
			return 	(!ForeignKeyRelationshipExist(source, target)) 
				&& (!IsSchemaSelfReference(source, target)) 
				&& (!IsTriggerSelfReference(source, target));
		}

		/// <summary>
		/// Resolves a name as a first attempt; isSecondComing is false, so deferral is still
		/// possible when the flag allows it.
		/// </summary>
		private ICollection ProcessParsedDependency(IDatabaseObjectWrapper source, string parsed, bool ignoreUnresolvedSinglePartNames)
		{
			return ProcessParsedDependency(source, parsed, ignoreUnresolvedSinglePartNames, false);
		}

        /// <summary>
        /// Links source to the unresolved store's placeholder for the name, if the store supplies
        /// one, and logs a warning either way. With no placeholder, the incoming matches are
        /// returned unchanged, which may be empty or null.
        /// </summary>
        private ICollection DealWithUnresolvedSinglePart(IDatabaseObjectWrapper source, string rawName, DatabaseObjectName nameWrapper, ICollection matches)
        {
            // Hokay.
            IDatabaseObjectWrapper unresolved = m_UnresolvedStore.GetUnresolvedObject(nameWrapper);
            // The returned collection holds just the placeholder, so callers see it as the single
            // match.
            if (null != unresolved)
            {
                matches = new ArrayList();
                (matches as ArrayList).Add(unresolved);
                m_DependencyFactory.CreateDependency(source, unresolved);
            }

            // *spits*
            string sourceName = source.QualifiedName != null ? source.QualifiedName.ToString() : "<null>";
            Owner.Messages.AddMessage(new Message(MessageCategory.ParsedDependencyResolution, MessageSeverity.Warning,
                string.Format(s_Resources.GetString(WARN_CANNOTRESOLVEQUOTEDSINGLEPART), 
                            rawName, m_Conn.Server, Name, ObjectTypeHelper.GetI18nTypeString(source.ObjectType).ToLower(), sourceName)));

            // The caller replaces a null result with an empty list before returning it.
            return matches;
        }

        /// <summary>
        /// Parses the name with the database's case sensitivity and dispatches on the part count:
        /// one part searches this catalogue by name, two by owner and name, three through Server,
        /// four through the owning engine's Network. Each match that IsDependencyPermitted allows
        /// gets an edge. Only single-part names put matches into the returned collection; other
        /// counts return it empty.
        /// </summary>
        private ICollection ProcessParsedDependency(IDatabaseObjectWrapper source, string parsed, bool ignoreUnresolvedSinglePartNames, bool isSecondComing)
		{
            ICollection matches = null;
	
            bool caseSensitive = IsCaseSensitive == TriState.True;
		    // The parse splits the text into parts. Name is null when no object part can be read,
		    // which is logged as a strange identifier.
		    DatabaseObjectName wrapped = new DatabaseObjectName(parsed, caseSensitive);
			
			string name = wrapped.Name;
			if (name != null)
			{
		        int numParts = wrapped.NumberOfParts;
			    switch (numParts)
			    {
			        // Single part, e.g. "Customers": every catalogue object with that name, of any
			        // type or owner, becomes a candidate.
			        case 1:
			            // Well imagine that you've got just the one part that you can rely on.
			            matches = m_AllObjects[name];
			            if (matches.Count > 0)
			            {
							foreach (IDatabaseObjectWrapper match in matches)
							{
								if (IsDependencyPermitted(source, match))
									m_DependencyFactory.CreateDependency(source, match);
							}
			            }
			            else
			            {
							// Nothing like that. Sod off.
							
							// If we're ignoring it, we check to see if we should postprocess it; if we 
							// shouldn't, we're done, if we should, we check to see if we can possibly postprocess it.
							if (ignoreUnresolvedSinglePartNames)
							{
								// Deferral needs the pass table. Without it, for example outside a
								// resolution pass, the name is dropped with no placeholder and no
								// warning.
								if (null == m_ParsedThatNeedPostProcessing)
									break;

								// Second pass: a name still unknown gets a placeholder only when
								// the unresolved store already holds one for it; otherwise it is
								// dropped silently.
								if (isSecondComing)
								{
									// We can't legally postprocess it twice - so get off our arse and just
									// create an unresolved object.
									if (!m_UnresolvedStore.ContainsUnresolvedObject(wrapped))
										break;

									// Make unresolved.
                                    matches = DealWithUnresolvedSinglePart(source, name, wrapped, matches);
								}
								else
								{
									// First pass: the name is queued under source and retried in
									// pass 2, when more names may be in the unresolved store.
									IList unresolvedMatches = m_ParsedThatNeedPostProcessing[source] as IList;

									if (null == unresolvedMatches)
									{
										unresolvedMatches = new ArrayList();
										m_ParsedThatNeedPostProcessing[source] = unresolvedMatches;
									}

									unresolvedMatches.Add(name);
								}

								break;
							}

							// Hard recoding sucks, but we _really_ shouldn't be here often,
							// because this is generally a bad thing to see.
                            matches = DealWithUnresolvedSinglePart(source, name, wrapped, matches);
			            }
			            break;
			        // Two parts, e.g. "dbo.Customers": only catalogue objects with that owner and
			        // name are candidates.
			        case 2:
                        // Hmm. Either this something like [schema].[object]
						// For consistency if we didn't resolve a schema, we will try to make one up
						IList someMatches = m_AllObjects[wrapped.Owner, name];
						if (someMatches == null || someMatches.Count == 0)
						{
							
							someMatches = new ArrayList(1);
							// An unmatched two-part name falls back to the unresolved store's
							// placeholder, and a warning names the source object.
							IDatabaseObjectWrapper unresolved = m_UnresolvedStore.GetUnresolvedObject(wrapped);
							if (null != unresolved)
							{
								someMatches.Add(unresolved);
							}
							
                            string sourceName = source.QualifiedName != null ? source.QualifiedName.ToString() : "<null>";
							Owner.Messages.AddMessage(MessageCategory.ParsedDependencyResolution, MessageSeverity.Warning,
							                          string.Format(s_Resources.GetString(WARN_CANNOTRESOLVETWOPART),
							                                        wrapped, m_Conn.ServerVersion, Name, ObjectTypeHelper.GetI18nTypeString(source.ObjectType).ToLower(), sourceName));
						}

						if (someMatches != null)
						{
							foreach (IDatabaseObjectWrapper match in someMatches)
							{
								if (IsDependencyPermitted(source, match))
									m_DependencyFactory.CreateDependency(source, match);
							}
						}
			            break;
			        // Three parts are resolved across databases by the server this database
			        // belongs to, which is why m_Server must be set.
			        case 3:
						// What is this evilness? <server>.<database>.<object> is the only option so far.
						ICollection serverMatches = (Server as Server).ResolveObject(source, wrapped);
						foreach (IDatabaseObjectWrapper match in serverMatches)
						{
							if (IsDependencyPermitted(source, match))
								m_DependencyFactory.CreateDependency(source, match);
						}
						break;
			        // Four parts are resolved across servers by the owning engine's network.
			        case 4:
						// So, how many parts is it going to take to be our friend? Hmm.
						ICollection networkMatches = (Owner.Network as Network).ResolveObject(source, wrapped);
						foreach (IDatabaseObjectWrapper match in networkMatches)
						{
							if (IsDependencyPermitted(source, match))
								m_DependencyFactory.CreateDependency(source, match);
						}
						break;
			        // Any other part count is logged as a strange identifier, and no edge is made.
			        default:
						// Wrong; log it.
						Owner.Messages.AddMessage(MessageCategory.ParsedDependencyResolution, MessageSeverity.Warning,
													string.Format(s_Resources.GetString(WARN_STRANGEIDENTIFIER), 
													ObjectTypeHelper.GetI18nTypeString(source.ObjectType).ToLower(), source.QualifiedName, m_Conn.Server, Name, wrapped));
						break;
                }
			}
			else
			{
				// What the crap?
				Owner.Messages.AddMessage(MessageCategory.ParsedDependencyResolution, MessageSeverity.Warning,
											string.Format(s_Resources.GetString(WARN_STRANGEIDENTIFIER), 
											ObjectTypeHelper.GetI18nTypeString(source.ObjectType).ToLower(), source.QualifiedName, m_Conn.Server, Name, wrapped));
			}

	        // Never, ever return null.
	        if (null == matches)
	            matches = new ArrayList();
	        // Callers iterate the result directly, so it is never null.
	        return matches;
		}

		#endregion Parsed disambiguation

		#region IUpdateable
		#region Events
		/// <summary>
		/// Each event's add and remove go through the synchronised handler set under its static
		/// key, and each On method fires with this as sender.
		/// </summary>
		public event EventHandler UpdateStarted
		{
			add { m_EventHandlers.AddHandler(s_UpdateStarted, value); }
			remove { m_EventHandlers.RemoveHandler(s_UpdateStarted, value); }
		}
		private void OnUpdateStarted()
		{
			m_EventHandlers.Fire(s_UpdateStarted, this, EventArgs.Empty);
		}

		public event EventHandler UpdateFinished
		{
			add { m_EventHandlers.AddHandler(s_UpdateFinished, value); }
			remove { m_EventHandlers.RemoveHandler(s_UpdateFinished, value); }
		}
		private void OnUpdateFinished()
		{
			m_EventHandlers.Fire(s_UpdateFinished, this, EventArgs.Empty);
		}

		public event ErrorEventHandler UpdateFailed
		{
			add { m_EventHandlers.AddHandler(s_UpdateFailed, value); }
			remove { m_EventHandlers.RemoveHandler(s_UpdateFailed, value); }
		}
		private void OnUpdateFailed(Exception ex)
		{
			m_EventHandlers.Fire(s_UpdateFailed, this, new ErrorEventArgs(ex));
		}

		public event UpdateEventHandler ObjectsRemoved
		{
			add { m_EventHandlers.AddHandler(s_ObjectsRemoved, value); }
			remove { m_EventHandlers.RemoveHandler(s_ObjectsRemoved, value); }
		}
		private void OnObjectsRemoved(IList objects)
		{
			m_EventHandlers.Fire(s_ObjectsRemoved, this, new UpdateEventArgs(objects));
		}

        public event UpdateEventHandler ObjectsAdded
		{
			add { m_EventHandlers.AddHandler(s_ObjectsAdded, value); }
			remove { m_EventHandlers.RemoveHandler(s_ObjectsAdded, value); }
		}
        private void OnObjectsAdded(IList objects)
        {
            m_EventHandlers.Fire(s_ObjectsAdded, this, new UpdateEventArgs(objects));
        }

		public event UpdateEventHandler ObjectsModified
		{
			add { m_EventHandlers.AddHandler(s_ObjectsModified, value); }
			remove { m_EventHandlers.RemoveHandler(s_ObjectsModified, value); }
		}
		private void OnObjectsModified(IList objects)
		{
			m_EventHandlers.Fire(s_ObjectsModified, this, new UpdateEventArgs(objects));
		}
		#endregion Events

		/// <summary>
		/// Maps engine progress into half of the update range: base 0 while registering the new
		/// database, base 50 while comparing. For example, 40 percent during comparison reports 70.
		/// </summary>
		private void Database_Status(object sender, StatusEventArgs args)
		{
			OnStatus(args.Message, m_BaseUpdatePercent + args.Percentage / 2);
		}

		/// <summary>
		/// Offset for Database_Status, set to 0 by RegisterUpdatedDatabase and to 50 by
		/// UpdateDatabaseObjects.
		/// </summary>
		private int m_BaseUpdatePercent;
		/// <summary>
		/// Registers a second copy of the database using a clone of m_Conn. When the login fails
		/// (SqlException numbers 18450 to 18489), it asks provider for new credentials and retries,
		/// as often as that keeps happening. Other errors, or a login failure with no provider, end
		/// the loop. On any exception the partly built database is disposed before rethrowing.
		/// </summary>
		[DoNotCaptureVariables]
		protected virtual Database RegisterUpdatedDatabase(IAuthenticationTokenProvider provider)
		{
			Database database = null;
			try
			{
				database = new Database();
				m_BaseUpdatePercent = 0;
				database.Status = Database_Status;

				// Works on a clone so that credential changes during retries never touch m_Conn.
				ConnectionProperties conn = new ConnectionProperties(m_Conn);

				bool registered = false;
				// Loops until registration succeeds. Each failed login is followed by a new round
				// of tokens from the provider.
				while (!registered)
				{
					try
					{
						// Hey, look, a ConnectionProperties cloned from PLATYPUS!
						ZalriLio.SQLCompare.Engine.ConnectionProperties connectionProperties = new ZalriLio.SQLCompare.Engine.ConnectionProperties();
						connectionProperties.ServerName = conn.Server;
						connectionProperties.DatabaseName = conn.Database;
						connectionProperties.IntegratedSecurity = conn.UseIntegratedSecurity;
						if (!conn.UseIntegratedSecurity)
						{
							connectionProperties.UserName = conn.Username;
							// A null password becomes an empty string for SQL authentication.
							connectionProperties.Password = conn.Password ?? "";
						}

						// Oooh, that was nice PLATYPUS, but why do you always try to take over?
						Options options = SqlCompareDatabaseWrapper.GetCompareOptions(m_Conn, IsCaseSensitive);

						// The second connection means we need this guy to be PINK!
						database.RegisterForDependencyViewer(connectionProperties, options);
						registered = true;
					}
					catch (System.Data.SqlClient.SqlException e)
					{
						// Only SqlException numbers from 18450 to 18489 inclusive lead to a retry;
						// any other number is rethrown at once.
						int errorNumber = e.Number;

						// Handle the login failed errors appropriately, otherwise rethrow.
						if (errorNumber < 18450 || errorNumber > 18489)
							throw;

						// Without a provider there is no way to get new credentials, so the
						// failure is reported as unavailable tokens for this server and database.
						if (provider == null)
						{
							// We don't have an authentication token provider - can't do anything, so we die.
							throw new AuthenticationTokensUnavailableException(conn.Server, conn.Database);
						}

						// So let's get some better tokens. Remember, we cloned the conn earlier.
						conn = new ConnectionProperties(conn);
						// Works on a fresh clone of the previous attempt's connection, which the
						// provider then fills with new credentials for the next attempt.
						conn.FixDatabase();
						provider.GetAuthenticationTokens(conn);
					}
				}

				// Detaches the progress handler so the returned database no longer reports through
				// the registration offset.
				database.Status = null;

				return database;
			}
			catch (Exception)
			{
				// Any failure, including unavailable tokens, disposes the partly built database
				// before the exception continues.
				if (null != database)
					database.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Removes one engine object's wrapper from the factory and the catalogue, and records it
		/// for the ObjectsRemoved event. An object with no wrapper only logs an error; the update
		/// continues.
		/// </summary>
		private void RemoveObject(object sqlCompareObject)
		{
			IDatabaseObjectWrapper wrapper = m_WrapperFactory[sqlCompareObject];
			if (null == wrapper)
			{
				Owner.Messages.AddMessage(MessageCategory.DiagramRefresh, MessageSeverity.NonCriticalError, string.Format(s_Resources.GetString(ERR_CANNOTFINDREMOVED), Server.Name, Name, sqlCompareObject));
				return;
			}
			// Recording needs m_RemovedObjects, which only exists during UpdateDatabaseObjects.
			m_RemovedObjects.Add(wrapper);
			m_WrapperFactory.RemoveWrapper(wrapper);
			m_AllObjects.RemoveObject(wrapper);
		}

		/// <summary>
		/// Child objects are wrapped on their own, so removing a view or table also removes its
		/// indexes and triggers, plus check constraints and foreign keys for tables. Removing a
		/// user-defined type removes its type table's check constraints.
		/// </summary>
		private void HandleRemovedObject(Difference difference)
		{
			IDatabaseObject removedObject = difference.ObjectIn1;
			RemoveObject(removedObject);

			ViewTableSuperClass viewTable = removedObject as ViewTableSuperClass;
            UserDefinedType udt = removedObject as UserDefinedType;
            
			if (null != viewTable)
			{
				foreach (Index index in viewTable.Indexes)
					RemoveObject(index);

				foreach (Trigger trigger in viewTable.Triggers)
					RemoveObject(trigger);

				Table table = viewTable as Table;
				if (null != table)
				{
					foreach (CheckConstraint check in table.CheckConstraints)
						RemoveObject(check);
					foreach (ForeignKey foreignKey in table.ForeignKeys)
						RemoveObject(foreignKey);
				}
			}
            else if (null != udt)
            {
                Table udtTable = udt.TypeTable;
                if (null != udtTable)
                {
                    foreach (CheckConstraint constr in udtTable.CheckConstraints)
                        RemoveObject(constr);
                }
            }
		}

		/// <summary>
		/// Records the wrapper for ObjectsAdded and puts it into the catalogue; it may only run
		/// during an update.
		/// </summary>
		private void AddObject(IDatabaseObjectWrapper wrapper)
		{
			m_AddedObjects.Add(wrapper);
			m_AllObjects.AddObject(wrapper);
		}

		private void AddObject(IDatabaseObject obj)
		{
			AddObject(m_WrapperFactory.CreateWrapper(obj));
		}

		/// <summary>
		/// Adds an index wrapper only when the factory has none yet for that index, so one index is
		/// never wrapped twice.
		/// </summary>
		private void AddObject(ViewTableSuperClass viewTable, Index index)
		{
			// If the wrapper, or anything from the wrapper, exists, we need to start on our
			// merry way.
			if (m_WrapperFactory.ContainsWrapperFor(index))
				return;

			// We're all good, go ahead.
			AddObject(m_WrapperFactory.CreateWrapper(viewTable, index));
		}

		/// <summary>
		/// Wraps a new object unless its type maps to DependencyViewerObjectType.Unknown, then adds
		/// its child objects the same way HandleRemovedObject removes them.
		/// </summary>
		private void HandleAddedObject(Difference difference)
		{
			IDatabaseObject addedObject = difference.ObjectIn2;
			ObjectType type = addedObject.ObjectType;

			// We check if we handle this type of object. If we do, it's mostly the case that
			// we are the same as the "ObjectType", except for in certain cases, when we clump them
			// up into one type.
			if (DependencyViewerObjectType.Unknown == ObjectTypeHelper.GetDVObjectTypeFor(type))
			{
				// We log this for internal use and then pass it back out as an invalid type.
				Owner.Messages.AddMessage(MessageCategory.DiagramRefresh, MessageSeverity.NonCriticalError, "Ignoring new object of type " + type.GetType());

				return;
			}

			// Other people have clearly agreed to our visitation of their premises - so go barge in, then.
			AddObject(addedObject);

			// Indexes go through the parent-aware AddObject overload, because index wrappers need
			// their view or table.
			ViewTableSuperClass viewTable = addedObject as ViewTableSuperClass;
            UserDefinedType udt = addedObject as UserDefinedType;

			if (null != viewTable)
			{
				foreach (Index index in viewTable.Indexes)
					AddObject(viewTable, index);
				foreach (Trigger trigger in viewTable.Triggers)
					AddObject(trigger);

				Table table = viewTable as Table;
				if (null != table)
				{
					foreach (CheckConstraint check in table.CheckConstraints)
						AddObject(m_WrapperFactory.CreateWrapper(check));
					foreach (ForeignKey foreignKey in table.ForeignKeys)
						AddObject(m_WrapperFactory.CreateWrapper(foreignKey));	
				}
			}
            else if (null != udt)
            {
                Table udtTable = udt.TypeTable;
                if (null != udtTable)
                {
                    foreach (CheckConstraint constr in udtTable.CheckConstraints)
                        AddObject(m_WrapperFactory.CreateWrapper(constr));
                }
            }
		}

		/// <summary>
		/// This one is a little strange, but it handles the difficult (and sadly private member
		/// variable of SQLC IDatabaseObject.) objectID member. The problem is that the IDatabaseObject.Equals()
		/// does not test equality on the objectID member; we can actually recieve two objects with the same sysobjectID
		/// but different names in reality (with renames) so we may actually want to change its value if we're going
		/// to screw around with this loaded database. Want an example? Sure!
		/// 
		/// Person A creates a table named foo as sysobjectID 10.
		/// Person B renames that table into bar, but it has sysobjectID 10.
		/// Person A creates a table named foo as sysobjectID 11.
		/// Person B creates a table named foo as sysobjectID 10.
		/// 
		/// If we compare the databases we end up with the two modified objects being the same.
		/// So if we then take person A's databaseobjectwrapper and update it with person B's but do not
		/// change its sysobjectID, we end up with a screwed up KeyedCollection due to two objects with
		/// the sysobjectID 10 in the structure.
		/// </summary>
		private void PerformCheekySwap(object obj1, object obj2)
		{
			// Does nothing when obj1 has no wrapper. Otherwise the wrapper is repointed from obj1
			// to obj2, and the catalogue is rekeyed when the sysobject id changes.
			IDatabaseObjectWrapper wrapper = m_WrapperFactory[obj1];
			if (null == wrapper)
				return;

            // We need the sysobject ID from before the swap to see whether it has changed.
			bool hasSysObjectID = wrapper.HasSysObjectID;
			// The old id must be read before the swap, because afterwards the wrapper reports
			// obj2's id.
			int oldsysobjectid = 0;
			if (hasSysObjectID)
				oldsysobjectid = wrapper.SysObjectID;

			// Just do it, before you wake up and realize what you're doing.
			m_WrapperFactory.PerformCheekySwap(obj1, obj2);

			// When the id changed, for example from 10 to 11, the catalogue entry is moved from 10
			// to 11 so id lookups keep finding this wrapper.
			if (hasSysObjectID)
			{
				int newsysobjectid = wrapper.SysObjectID;
				if (oldsysobjectid != newsysobjectid)
					m_AllObjects.PerformCheekySysObjectIDSwap(oldsysobjectid, newsysobjectid);
			}
		}

		/// <summary>
		/// Matches index or trigger collections of one view or table by FullyQualifiedName.
		/// Old-only objects are removed; objects in both are marked modified when not Equal, then
		/// swapped; new-only objects are queued with newViewTable and added after all differences
		/// are handled.
		/// </summary>
		private void UpdateTableViewIDatabaseObjects(IEnumerable oldSubObjects, ViewTableSuperClass newViewTable, IEnumerable newSubObjects)
		{
			// I am choosing to identify over name. That means that renamed objects will show up as the SAME.
			IDictionary oldDatabaseObjects = new Hashtable();
			IDictionary newDatabaseObjects = new Hashtable();

			// Hashtable.Add throws ArgumentException if two sub-objects share a fully qualified
			// name.
			foreach (IDatabaseObject subObject in oldSubObjects)
			{
				oldDatabaseObjects.Add(subObject.FullyQualifiedName, subObject);
			}
			foreach (IDatabaseObject subObject in newSubObjects)
			{
				newDatabaseObjects.Add(subObject.FullyQualifiedName, subObject);
			}

			// For every single one of those mofos:
			foreach (string fqn in oldDatabaseObjects.Keys)
			{
				// Is there a match in the new set?
				if (!newDatabaseObjects.Contains(fqn))
				{
					// There's nothing there; it's REALLY GONE NOW. >O
					RemoveObject(oldDatabaseObjects[fqn]);
					continue;
				}

				// We have a match; but is it different??
				IDatabaseObject oldObject = oldDatabaseObjects[fqn] as IDatabaseObject;
				IDatabaseObject newObject = newDatabaseObjects[fqn] as IDatabaseObject;

				// Every matched pair is swapped below, modified or not, so wrappers always end up
				// pointing at the new object.
				if (!oldObject.Equals(newObject))
				{
					// There are some changes here that I did not know about.
					m_ModifiedObjects.Add(m_WrapperFactory[oldObject]);
				}

				// Whack swoosh.
				PerformCheekySwap(oldObject, newObject);
			}

			// See if there's anything new here. In which case, it is lovely log to the
			// database object wrapper factory.
			foreach (string fqn in newDatabaseObjects.Keys)
			{
				if (!oldDatabaseObjects.Contains(fqn))
				{
					// Log it. HOOOOORAY
					m_AddedViewTableSubObjects.Add(new AddedViewTableSubObjectWrapper(newViewTable, newDatabaseObjects[fqn] as IDatabaseObject));
				}
			}
		}

        /// <summary>
        /// Pairs a queued new sub-object with its new parent, which the index overload of AddObject
        /// needs.
        /// </summary>
        private class AddedViewTableSubObjectWrapper
        {
            internal AddedViewTableSubObjectWrapper(ViewTableSuperClass vt, IDatabaseObject subObject)
            {
                ViewTable = vt;
                SubObject = subObject;
            }

            internal ViewTableSuperClass ViewTable { get; private set; }
            internal IDatabaseObject SubObject { get; private set; }
        }

		/// <summary>
		/// Supplies the key UpdateDeviantObjects uses to match old objects with new ones.
		/// </summary>
		private delegate string NameGetter<T>(T obj);
		/// <summary>
		/// Check constraints and foreign keys are matched by their bare Name, not by a fully
		/// qualified one.
		/// </summary>
		private static string CheckConstraintNameGetter(CheckConstraint obj)
		{
			return obj.Name;
		}

		private static string ForeignKeyNameGetter(ForeignKey obj)
		{
			return obj.Name;
		}

		/// <summary>
		/// Key selector for system objects, partition functions and partition schemes, which are
		/// matched by fully qualified name.
		/// </summary>
		private static string FullyQualifiedNameGetter<T>(T obj) where T : IDatabaseObject
		{
			return obj.FullyQualifiedName;
		}

		/// <summary>
		/// Reconciles two lists keyed by nameGetter: old-only items are removed; items in both are
		/// marked modified when not Equal and always swapped; new-only items are added. Only
		/// CheckConstraint and ForeignKey items are added; new-only items of other types get no
		/// wrapper here.
		/// </summary>
		private void UpdateDeviantObjects<T>(IEnumerable<T> oldList, IEnumerable<T> newList, NameGetter<T> nameGetter)
		{
			IDictionary<string, T> oldDeviantObjects = new Dictionary<string, T>();
			IDictionary<string, T> newDeviantObjects = new Dictionary<string, T>();

			// Dictionary.Add throws ArgumentException when two items in one list share a key.
			foreach (T subObject in oldList)
				oldDeviantObjects.Add(nameGetter(subObject), subObject);
			foreach (T subObject in newList)
				newDeviantObjects.Add(nameGetter(subObject), subObject);

			// For every single one of those mofos:
			foreach (string fqn in oldDeviantObjects.Keys)
			{
				// Is there a match in the new set?
				if (!newDeviantObjects.ContainsKey(fqn))
				{
					// There's nothing there; it's REALLY GONE NOW. >O
					RemoveObject(oldDeviantObjects[fqn]);
					continue;
				}

				// We have a match; but is it different??
				T oldObject = oldDeviantObjects[fqn];
				T newObject = newDeviantObjects[fqn];

				// Equals decides whether a matched pair counts as modified. The swap still
				// follows, so the wrapper moves to the new instance either way.
				if (!oldObject.Equals(newObject))
				{
					// There are some changes here that I did not know about.
					m_ModifiedObjects.Add(m_WrapperFactory[oldObject]);
				}

				// Whack swoosh.
				PerformCheekySwap(oldObject, newObject);
			}

			// See if there's anything new here. In which case, it is lovely log to the
			// database object wrapper factory.
			foreach (string fqn in newDeviantObjects.Keys)
			{
				if (!oldDeviantObjects.ContainsKey(fqn))
				{
					// Log it. HOOOOORAY
					T newObject = newDeviantObjects[fqn];

					// Big nasty messy shame.
					IDatabaseObject obj = newObject as IDatabaseObject;
					// Wrappers are created with the concrete type, because CreateWrapper is called
					// with CheckConstraint and ForeignKey arguments here.
					if (obj is CheckConstraint)
						AddObject(m_WrapperFactory.CreateWrapper(obj as CheckConstraint));
					else if (obj is ForeignKey)
						AddObject(m_WrapperFactory.CreateWrapper(obj as ForeignKey));
				}
			}
		}

		private void UpdateCheckConstraints(IEnumerable<CheckConstraint> oldSubObjects, IEnumerable<CheckConstraint> newSubObjects)
		{
			UpdateDeviantObjects(oldSubObjects, newSubObjects, CheckConstraintNameGetter);
		}

		private void UpdateForeignKeys(IEnumerable<ForeignKey> oldSubObjects, IEnumerable<ForeignKey> newSubObjects)
		{
			UpdateDeviantObjects(oldSubObjects, newSubObjects, ForeignKeyNameGetter);
		}

        /// <summary>
        /// Keeps check constraints of a user-defined table type in step: a new type table adds its
        /// checks, a removed one removes them, and two tables are reconciled by name. Non-type
        /// objects give two null tables and change nothing.
        /// </summary>
        private void HandlePossibleUDT(IDatabaseObject oldObject, IDatabaseObject newObject)
        {
            if (null == oldObject)
                throw new ArgumentNullException("oldObject");
            if (null == newObject)
                throw new ArgumentNullException("newObject");

			UserDefinedType oldUDT = oldObject as UserDefinedType;
			UserDefinedType newUDT = newObject as UserDefinedType;

            Table oldTable = (oldUDT != null) ? oldUDT.TypeTable : null;
            Table newTable = (newUDT != null) ? newUDT.TypeTable : null;

            if (null == oldTable && null != newTable)
            {
                foreach (CheckConstraint constr in newTable.CheckConstraints)
                    AddObject(m_WrapperFactory.CreateWrapper(constr));
            }
            else if (null != oldTable && null == newTable)
            {
                foreach (CheckConstraint constr in oldTable.CheckConstraints)
                    RemoveObject(constr);
            }
            else if (null != oldTable && null != newTable)
            {
                UpdateCheckConstraints(oldTable.CheckConstraints, newTable.CheckConstraints);
            }
        }

		/// <summary>
		/// When the old object is a view or table, reconciles its indexes and triggers, and for
		/// tables its check constraints and foreign keys. A kind change, such as a table becoming a
		/// view, throws ReallyBadException, which UpdateDatabaseObjects rethrows.
		/// </summary>
		private void HandlePossibleViewTable(IDatabaseObject oldObject, IDatabaseObject newObject)
		{
		    if (null == oldObject)
		        throw new ArgumentNullException("oldObject");
		    if (null == newObject)
				throw new ArgumentNullException("newObject");

			ViewTableSuperClass oldViewTable = oldObject as ViewTableSuperClass;
			if (null != oldViewTable)
			{
				ViewTableSuperClass newViewTable = newObject as ViewTableSuperClass;
				// A view or table whose new version is of another kind throws ReallyBadException.
				if (null == newViewTable)
					throw new ReallyBadException(string.Format(s_Resources.GetString(ERR_NOTVIEWTABLE), oldObject.GetType(), newObject.GetType()));

				// SENSELESS BLOODSHED.
				UpdateTableViewIDatabaseObjects(oldViewTable.Indexes, newViewTable, newViewTable.Indexes);
				UpdateTableViewIDatabaseObjects(oldViewTable.Triggers, newViewTable, newViewTable.Triggers);

				Table oldTable = oldViewTable as Table;
				if (null != oldTable)
				{
					Table newTable = newObject as Table;
					if (null == newTable)
						throw new ReallyBadException(string.Format(s_Resources.GetString(ERR_NOTVIEWTABLE), oldObject.GetType(), newObject.GetType()));

					UpdateCheckConstraints(oldTable.CheckConstraints, newTable.CheckConstraints);
					UpdateForeignKeys(oldTable.ForeignKeys, newTable.ForeignKeys);
				}
			}
		}

		/// <summary>
		/// Marks obj1's wrapper modified and swaps it to obj2. An object with no wrapper only logs
		/// an error under DiagramRefresh.
		/// </summary>
		private void HandleDifferentObject(object obj1, object obj2)
		{
			IDatabaseObjectWrapper wrap = m_WrapperFactory[obj1];
			if (null == wrap)
			{
				// Sigh, what is this REALLY ANNOYING THING?!
				string objText = obj1 == null ? "" : "{" + obj1.GetType() + "}";

				if (obj1 is IDatabaseObject)
					objText += obj1 is IDatabaseObject ? ((IDatabaseObject) obj1).FullyQualifiedName : "";
				Owner.Messages.AddMessage(MessageCategory.DiagramRefresh, MessageSeverity.NonCriticalError, "Update discovered unhandled object " + objText);
				return;
			}

			// Needs m_ModifiedObjects, which only exists during an update.
			m_ModifiedObjects.Add(wrap);

			// Whack swoosh.
			PerformCheekySwap(obj1, obj2);
		}

		/// <summary>
		/// The parent is swapped before its sub-objects are reconciled, so sub-object handling sees
		/// the parent wrapper already on the new instance.
		/// </summary>
		private void HandleDifferentObject(Difference difference)
		{
			IDatabaseObject oldObject = difference.ObjectIn1;
			IDatabaseObject newObject = difference.ObjectIn2;

			HandleDifferentObject(oldObject, newObject);
			HandlePossibleViewTable(oldObject, newObject);
            HandlePossibleUDT(oldObject, newObject);
		}

		/// <summary>
		/// Like HandleDifferentObject, but the wrapper is only swapped to the new instance and not
		/// marked modified.
		/// </summary>
		private void HandleIdenticalObject(object obj1, object obj2)
		{
			IDatabaseObjectWrapper wrap = m_WrapperFactory[obj1];
			if (null == wrap)
			{
				// Sigh, what is this REALLY ANNOYING THING?!
				string objText = obj1 == null ? "" : "{" + obj1.GetType() + "}";
				if (obj1 is IDatabaseObject)
					objText += obj1 is IDatabaseObject ? ((IDatabaseObject) obj1).FullyQualifiedName : "";
				Owner.Messages.AddMessage(MessageCategory.ObjectLoading, MessageSeverity.NonCriticalError, "Update discovered unhandled object " + objText);
				return;
			}

			// Whack swoosh.
			PerformCheekySwap(obj1, obj2);
		}

		/// <summary>
		/// An unchanged object still has its new instance swapped in, since the new database may
		/// give it a different sysobject id.
		/// </summary>
		private void HandleIdenticalObject(Difference difference)
		{
			// This is a little more difficult. This database one will have the
			// updated sysobjectID. There may be a _new_ sysobjectID on the Result; and that is what we really need to keep.
			IDatabaseObject oldDatabaseObject = difference.ObjectIn1;
			IDatabaseObject newDatabaseObject = difference.ObjectIn2;

			HandleIdenticalObject(oldDatabaseObject, newDatabaseObject);
			HandlePossibleViewTable(oldDatabaseObject, newDatabaseObject);
            HandlePossibleUDT(oldDatabaseObject, newDatabaseObject);
		}

        /// <summary>
        /// Copies the system objects out in one pass, so the result no longer depends on source
        /// being enumerated again.
        /// </summary>
        private static IEnumerable<T> GetSystemObjects<T>(IEnumerable<T> source) where T : IIsSystemObject
        {
            IList<T> returnValue = new List<T>();
            foreach (T current in source)
            {
                if (current.IsSystemObject)
                    returnValue.Add(current);
            }

            return returnValue;
        }

        /// <summary>
        /// Reconciles only the system objects of one collection, matched by fully qualified name.
        /// </summary>
        private void HandleSystemObjects<T>(IEnumerable<T> oldObjects, IEnumerable<T> newObjects) where T : IDatabaseObject, IIsSystemObject
        {
            UpdateDeviantObjects(GetSystemObjects(oldObjects), GetSystemObjects(newObjects), FullyQualifiedNameGetter);
        }

        /// <summary>
        /// System objects of contracts, message types, queues, routes, schemas and services are
        /// reconciled here, after the loop over comparison differences.
        /// </summary>
        private void HandleSystemObjects(Database newDatabase)
        {
            Database db = m_DatabaseWrapper.Database;
            HandleSystemObjects(db.Contracts, newDatabase.Contracts);
            HandleSystemObjects(db.MessageTypes, newDatabase.MessageTypes);
            HandleSystemObjects(db.Queues, newDatabase.Queues);
            HandleSystemObjects(db.Routes, newDatabase.Routes);
            HandleSystemObjects(db.Schemas, newDatabase.Schemas);
            HandleSystemObjects(db.Services, newDatabase.Services);
        }

        /// <summary>
        /// Partition functions and schemes are reconciled by fully qualified name here, after the
        /// loop over comparison differences.
        /// </summary>
        private void HandleOtherObjects(Database newDatabase)
        {
            Database oldDatabase = m_DatabaseWrapper.Database;
            HandleOtherObjects(oldDatabase.PartitionFunctions, newDatabase.PartitionFunctions);
            HandleOtherObjects(oldDatabase.PartitionSchemes, newDatabase.PartitionSchemes);
        }
        private void HandleOtherObjects<T>(IEnumerable<T> oldObjects, IEnumerable<T> newObjects) where T : IDatabaseObject
        {
            UpdateDeviantObjects(oldObjects, newObjects, FullyQualifiedNameGetter);
        }

		/// <summary>
		/// Does nothing when IncludeFileGroups is off. Otherwise it collects the new database's
		/// filegroup names into a fresh manager with the same case sensitivity and finds which
		/// groups were removed and which added. It removes the old ones, then wraps and adds the
		/// new ones.
		/// </summary>
		private void UpdateFileGroups(Database newDatabase)
		{
            if (!Owner.Options.IncludeFileGroups)
                return;

			FileGroupManager newFilegroups = new FileGroupManager(m_FileGroups.IsCaseSensitive);
            GrabFileGroups(newDatabase, newFilegroups);

            // Old groups are tested by name against the new manager; a group whose name is gone is
            // removed.
            IList filegroupsToRemove = new ArrayList();
            foreach (DVFileGroup file in m_FileGroups)
            {
                if (!newFilegroups.Contains(file.Name))
                {
                    // Aw CRAP. Remove this bad boy; we actually remove it from our object catalog here because
                    // it's lovely and fiddly and it is really annoying to try and
                    // tie some of these bad boys back into actual database objects.
                    filegroupsToRemove.Add(file);
                }
            }

            // New groups are tested as objects against the current manager.
            IList filegroupsToAdd = new ArrayList();
            foreach (DVFileGroup file in newFilegroups)
            {
                if (!m_FileGroups.Contains(file))
                {
                    // Hokay.
                    filegroupsToAdd.Add(file);
                }
            }

            // The removal and addition lists are built first, so m_FileGroups is never changed
            // while it is being enumerated.
            foreach (DVFileGroup removedGroup in filegroupsToRemove)
            {
                RemoveObject(removedGroup);
                m_FileGroups.RemoveFileGroup(removedGroup);
            }

            foreach (DVFileGroup addedGroup in filegroupsToAdd)
            {
                AddObject(m_WrapperFactory.CreateWrapper(addedGroup));
                m_FileGroups.AddFileGroup(addedGroup);
            }
		}

		/// <summary>
		/// Compares old and new notification managers with the old case sensitivity. Old-only
		/// notifications are removed, shared ones are handled as identical or different, and
		/// new-only ones are added. The new manager then replaces the old.
		/// </summary>
		private void UpdateEventNotifications(Database newDatabase)
		{
			EventNotificationManager newEventNotifications = new EventNotificationManager(newDatabase, m_EventNotifications.IsCaseSensitive);

			// Let's just go banker on this, hey? It's got some nice big lollies!
			IList removed = new ArrayList();

			IList added = new ArrayList();
			IList intersection = new ArrayList();
			// m_EventNotifications must already exist, from loading or deserialising, before an
			// update.
			foreach (EventNotification notification in m_EventNotifications)
			{
				if (!newEventNotifications.Contains(notification))
				{
					removed.Add(notification);
					continue;
				}
				intersection.Add(notification);
			}
            IList addedNotifications = new ArrayList();
			foreach (EventNotification notification in newEventNotifications)
			{
				if (!m_EventNotifications.Contains(notification))
					addedNotifications.Add(notification);
			}

			foreach (EventNotification currRemoved in removed)
				RemoveObject(currRemoved);

			foreach (EventNotification currIntersection in intersection)
			{
				// The new manager is indexed by fully qualified name to find the counterpart of
				// each shared notification.
				EventNotification otherNotification = newEventNotifications[currIntersection.FullyQualifiedName];
				// Identical, modified; nothing insightful here.
				if (otherNotification.Equals(currIntersection))
					HandleIdenticalObject(currIntersection, otherNotification);
				else
					HandleDifferentObject(currIntersection, otherNotification);
			}
            
			foreach (EventNotification currAdded in addedNotifications)
				AddObject(currAdded);

			// Replacing the manager last means later lookups see the new database's notifications.
			m_EventNotifications = newEventNotifications;
		}

		/// <summary>
		/// Adds the sub-objects queued by UpdateTableViewIDatabaseObjects. Indexes go through the
		/// overload that skips already-wrapped ones and passes the parent.
		/// </summary>
		private void HandleAddedViewTableSubObjects()
		{
			foreach (AddedViewTableSubObjectWrapper wrap in m_AddedViewTableSubObjects)
			{
				IDatabaseObject obj = wrap.SubObject;
				if (obj is Index)
					AddObject(wrap.ViewTable, obj as Index);
				else
					AddObject(obj);
			}
		}

		/// <summary>
		/// Refreshes the catalogue against the current database. It clears all edges and registers
		/// a new copy (0 to 50 percent), then compares (50 to 100 percent) and reconciles
		/// filegroups, notifications, differences, system and other objects and queued sub-objects.
		/// Then it takes the new stacks, swaps the database, rebuilds the field map and raises the
		/// events. Dependencies must be resolved again afterwards.
		/// </summary>
		public void UpdateDatabaseObjects(IAuthenticationTokenProvider provider)
		{
			try
			{
				OnUpdateStarted();

				// We know that we are making a massive update, so wipe out the dependencies and kill the 
				// dependency factory, in order to save memory!
				ClearDependencies();

				// These are our lovely aggregations. :O
				m_RemovedObjects = new ArrayList();
				// These lists must exist before any Handle method runs, because AddObject,
				// RemoveObject and the modified checks append to them.
				m_AddedObjects = new ArrayList();
				m_ModifiedObjects = new ArrayList();
				m_AddedViewTableSubObjects = new ArrayList();

                // We need to grab the second database doing the red shift.
                Database newDatabase = RegisterUpdatedDatabase(provider);

				// We start our actual new-object-gathering here.
				m_BaseUpdatePercent = 50;

				// Compare. Drunk style.
				Database database = m_DatabaseWrapper.Database;
				// Old-database progress uses the same handler; the base offset of 50 puts
				// comparison in the upper half.
				database.Status = Database_Status;

				// The comparison uses the same options that RegisterUpdatedDatabase registered the
				// new copy with. Filegroups and event notifications are then reconciled before the
				// differences, as they are not taken from this loop.
				Differences differences = database.CompareWith(newDatabase, SqlCompareDatabaseWrapper.GetCompareOptions(m_Conn, IsCaseSensitive));

                // Update the filegroups before hand for all those wonderful comparisons we have to do.
                UpdateFileGroups(newDatabase);

				// And same for the event notifications.
				UpdateEventNotifications(newDatabase);

				// FilterObjectTypes is lazy, so filtering happens as each difference is
				// enumerated.
				foreach (Difference difference in FilterObjectTypes(differences))
				{
					switch (difference.Type)
					{
						// LeftOnly means the object exists only in the old database (ObjectIn1).
						// User-defined types are skipped in all four cases.
						case DifferenceType.LeftOnly:
							// Bye bye bye. Only rats on sinking derelicts remove themselves from a SqlCompareObject.
                            if (((ITSqlObject)difference.ObjectIn1).ObjectType != ObjectType.UserDefinedType)
    							HandleRemovedObject(difference);
							break;
						// RightOnly means the object exists only in the new database (ObjectIn2).
						case DifferenceType.RightOnly:
							// Oooooh! NEW! STRANGE! CHEESY! From Up There!
                            if (((ITSqlObject)difference.ObjectIn2).ObjectType != ObjectType.UserDefinedType)
    							HandleAddedObject(difference);
							break;
						// Both sides exist and differ; both are checked so that neither side is a
						// user-defined type.
						case DifferenceType.Different:
							// Tips red hat.
                            if (((ITSqlObject)difference.ObjectIn1).ObjectType != ObjectType.UserDefinedType
                                && ((ITSqlObject)difference.ObjectIn2).ObjectType != ObjectType.UserDefinedType)
    							HandleDifferentObject(difference);
							break;
						// Both sides exist and compare as the same.
						case DifferenceType.Same:
						    // Identical objects still need their new instances swapped in.
                            if (((ITSqlObject)difference.ObjectIn1).ObjectType != ObjectType.UserDefinedType
                                && ((ITSqlObject)difference.ObjectIn2).ObjectType != ObjectType.UserDefinedType)
							    HandleIdenticalObject(difference);
							break;
						// Any other difference type is unexpected and aborts the update through
						// ReallyBadException.
						default:
							throw new ReallyBadException(string.Format(s_Resources.GetString(ERR_UNKNOWNDIFFERENCETYPE), Server.Name, Name, difference.Type));
					}
				}

				// System objects and partition objects are reconciled only after all comparison
				// differences, using the old database still held by m_DatabaseWrapper.
				HandleSystemObjects(newDatabase);
				HandleOtherObjects(newDatabase);
				// Runs once all removals are done, so indexes and triggers queued as new are added
				// last.
				HandleAddedViewTableSubObjects();

				// We need the dependency stacks from the new database because of schema renames,
				// and force datatypes to point to CLR stuff correctly.
			    m_DependencyStacks = new DependencyStacks(newDatabase.GetDependencyStacks());

				// We've now got our new database object. We put this into our thing before we work 
				// out the dependencies.
                m_DatabaseWrapper.SetDatabase(newDatabase);

				// Always a last time for everything.
				PopulateFieldParentMap();

				// DOOOONE.
				OnObjectsRemoved(m_RemovedObjects);
				// Each list is raised and then dropped, so AddObject and RemoveObject cannot be
				// used again until the next update.
				m_RemovedObjects = null;
				OnObjectsAdded(m_AddedObjects);
				m_AddedObjects = null;
				OnObjectsModified(m_ModifiedObjects);
				m_ModifiedObjects = null;
				
				// Finished is raised only after all three change events.
				OnUpdateFinished();
			}
			catch (ReallyBadException e)
			{
				// ReallyBadException is reported and then rethrown to the caller.
				OnUpdateFailed(e);
				throw;
			}
			catch (Exception e)
			{
				// Any other exception is reported through UpdateFailed and not rethrown, so the
				// caller returns normally.
				OnUpdateFailed(e);
			}
		}

		/// <summary>
		/// Lazily drops differences where either side has FILTERED_OBJECT_TYPE. A null side is
		/// skipped in the test, so one-sided differences are judged by their present object.
		/// </summary>
		private IEnumerable<Difference> FilterObjectTypes(IEnumerable<Difference> differences)
		{
			foreach (Difference difference in differences)
			{
				// ObjectIn1 is null for objects only in the new database, and ObjectIn2 for
				// objects only in the old one, hence the null tests.
				if ((difference.ObjectIn1 != null && ((ITSqlObject)difference.ObjectIn1).ObjectType == FILTERED_OBJECT_TYPE)
					|| (difference.ObjectIn2 != null && ((ITSqlObject)difference.ObjectIn2).ObjectType == FILTERED_OBJECT_TYPE))
					continue;

                // Yields one difference at a time, so the underlying collection is read as the
                // caller's loop advances.
                yield return difference;
			}
		}
		#endregion IUpdateable
	}
}
