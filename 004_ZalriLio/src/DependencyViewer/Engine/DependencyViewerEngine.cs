/*
 * Wraps a network of servers, databases and object wrappers, forwarding load, resolve, save and
 * lookup calls to it and re-raising its progress events as the engine's own. Updates run in
 * stages: MakeUpToDate and the public ResolveDependencies first snapshot the current wrappers, let
 * the databases or the network reload, then diff the old and new sets into removed, modified and
 * added lists that are fired as events and released. Those lists, the updated-database list and
 * the failed-authentication table are instance fields that are reset at the start of a run and
 * shared by its steps.
 */
using System;
using System.Resources;
using System.Collections;
using System.Collections.Generic;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The main entry point for the DependencyViewer.Engine API.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class DependencyViewerEngine : AbstractDependencyLoader, IDatabaseObjectWrapperRetriever, IDependencyRetriever, IDisposable
    {
        /// <summary>
        /// Creates a new <see cref="DependencyViewerEngine"/>.
        /// </summary>
        public DependencyViewerEngine() : base(null)
        {
            // Options, messages and the script factory exist before the network is built, and the
            // network receives this engine in its constructor.
            m_Options = new EngineOptions();
            m_Messages = new Messages();
            ScriptFactory = new DefaultScriptFactory();
            m_Network = new Network(this);

            // Handlers are attached as soon as the network exists, so its load and resolution
            // events reach the engine from the first call.
            AttachNetworkHandlers();

            m_TempFileManager = new TemporaryFileManager("Dependency Viewer engine temporary file manager");
        }

        /// <summary>
        /// Creates a new <see cref="DependencyViewerEngine"/> using a
        /// stream containing previously saved data.
        /// </summary>
        /// <param name="source">The source of the saved data.</param>
        public DependencyViewerEngine(System.IO.Stream source) : this()
        {
            // The source is read through a CustomZlibDeompressor, the counterpart of the
            // CustomZlibCompressor that Save writes through; the using block disposes it once the
            // network has been read.
            using (CustomZlibDeompressor inflater = new CustomZlibDeompressor(source))
            {
                // Handlers attached in the chained constructor stay on the first network, so the
                // engine's handlers are attached to the restored network here as well.
                m_Network = new Network(this, inflater);
            }
            AttachNetworkHandlers();
            ((Network)m_Network).FixupDependencies();
        }

        /// <summary>
        /// Subscribes one engine handler per network event; each handler re-raises through the base
        /// class's On methods, and the parsed-finished handler may also trim unresolved-object
        /// stores.
        /// </summary>
        private void AttachNetworkHandlers()
        {
            m_Network.ObjectLoadingStarted += HandleObjectLoadingStarted;
            m_Network.ObjectLoadingFinished += HandleObjectLoadingFinished;
            m_Network.ObjectLoadingFailed += HandleObjectLoadingFailed;
            m_Network.StandardResolutionStarted += HandleStandardResolutionStarted;
            m_Network.StandardResolutionFinished += HandleStandardResolutionFinished;
            m_Network.StandardResolutionFailed += HandleStandardResolutionFailed;
            m_Network.ParsedResolutionStarted += HandleParsedResolutionStarted;
            m_Network.ParsedResolutionFinished += HandleParsedResolutionFinished;
            m_Network.ParsedResolutionFailed += HandleParsedResolutionFailed;
            m_Network.Status += HandleStatus;
        }

        /// <summary>
        /// Gets the engine that owns this loader, which is the engine itself.
        /// </summary>
        protected internal override DependencyViewerEngine Owner
        {
            get
            {
                return this;
            }
        }

        #region Private interface
        /// <summary>
        /// Members that call this first throw ObjectDisposedException after Dispose, with the
        /// message looked up under the ERR_DISPOSED resource key.
        /// </summary>
        private void CheckNotDisposed()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(typeof(DependencyViewerEngine).FullName, s_Resources.GetString(ERR_DISPOSED));
            }
        }
        #endregion

        #region IDependencyLoader implementation
        /// <summary>
        /// Indicates the current load status.
        /// </summary>
        public override DependencyLoadStatus LoadStatus
        {
            get
            {
                CheckNotDisposed();
                return m_Network.LoadStatus;
            }
        }

        /// <summary>
        /// Loads <see cref="IDatabaseObjectWrapper">IDatabaseObjectWrappers</see> with the given behaviour.
        /// </summary>
        /// <param name="behaviour">Specifies the features that are required.</param>
        public override void LoadObjects(LoadBehaviour behaviour)
        {
            CheckNotDisposed();
            m_Network.LoadObjects(behaviour);
        }

        /// <summary>
        /// Reads the standard dependencies between the loaded objects.
        /// </summary>
        /// <param name="behaviour">Specifies the features that are required.</param>
        public override void ResolveStandardDependencies(LoadBehaviour behaviour)
        {
            CheckNotDisposed();
            m_Network.ResolveStandardDependencies(behaviour);
        }

        /// <summary>
        /// Reads the parsed dependencies between the loaded objects.
        /// </summary>
        /// <param name="behaviour">Specifies the features that are required.</param>
        public override void ResolveParsedDependencies(LoadBehaviour behaviour)
        {
            CheckNotDisposed();
            // The flag is raised only around this public call, so if the network raises
            // ParsedResolutionFinished during it, HandleParsedResolutionFinished also removes
            // unreferenced unresolved objects. The private ResolveDependencies calls the network
            // directly, which leaves the flag false.
            m_IsExternalParsedResolutionInvoke = true;
            m_Network.ResolveParsedDependencies(behaviour);
            m_IsExternalParsedResolutionInvoke = false;
        }

        /// <summary>
        /// Instructs the engine to clear all dependencies.
        /// </summary>
        public override void ClearDependencies()
        {
            CheckNotDisposed();
            m_Network.ClearDependencies();
        }

        /// <summary>
        /// Saves the network of wrappers and the dependencies between them.
        /// </summary>
        /// <param name="target">The stream to write the network to.</param>
        public override void Save(System.IO.Stream target)
        {
            CheckNotDisposed();
            // The compressor wraps the target only for the network's save and is disposed when the
            // using block ends, before Save returns.
            using (CustomZlibCompressor deflater = new CustomZlibCompressor(target))
            {
                m_Network.Save(deflater);
            }
        }
        #endregion

        #region IDatabaseObjectWrapperRetriever implementation
        /// <summary>
        /// Retrieves an <see cref="IDatabaseObjectWrapper"/> by
        /// its id.
        /// </summary>
        public IDatabaseObjectWrapper GetObjectByDependencyViewerID(long id)
        {
            CheckNotDisposed();
            return m_Network.GetObjectByDependencyViewerID(id);
        }
        #endregion

        #region IDependencyRetriever implementation
        /// <summary>
        /// Retrieves an <see cref="IDependency"/> by
        /// its id.
        /// </summary>
        public IDependency GetDependencyByDependencyViewerID(long id)
        {
            CheckNotDisposed();
            return m_Network.GetDependencyByDependencyViewerID(id);
        }
        #endregion

        #region Public interface
        /// <summary>
        /// Gets or sets the options for the engine.
        /// </summary>
        public EngineOptions Options
        {
            get
            {
                CheckNotDisposed();
                return m_Options;
            }
            set
            {
                CheckNotDisposed();
                // Refusing null keeps the Options getter from ever returning null.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                m_Options = value;
            }
        }

        /// <summary>
        /// Gets the messages from the DependencyViewer engine. This
        /// allows clients of the API to integrate the DependencyViewer
        /// engine with their own tracing systems.
        /// </summary>
        public Messages Messages
        {
            get
            {
                CheckNotDisposed();
                return m_Messages;
            }
        }

        /// <summary>
        /// Gets the model of the network loaded from the
        /// database server.
        /// </summary>
        public INetwork Network
        {
            get
            {
                CheckNotDisposed();
                return m_Network;
            }
        }

        /// <summary>
        /// Gets a <see cref="IScriptFactory"/> to use to create
        /// scripts from a <see cref="IDatabaseObjectWrapper"/>.
        /// </summary>
        public IScriptFactory ScriptFactory
        {
            get;
        }

        /// <summary>
        /// Creates a new server for the given connection properties.
        /// </summary>
        /// <param name="conn">The connection properties of the server.</param>
        /// <returns>The new server.</returns>
        [DoNotCaptureVariables]
        public IServer CreateServer(ConnectionProperties conn)
        {
            CheckNotDisposed();
            return new Server(this, conn);
        }

        /// <summary>
        /// Creates a new database for the given connection properties, reading
        /// its case sensitivity from the live database.
        /// </summary>
        /// <param name="conn">The connection properties of the database.</param>
        /// <returns>The new database.</returns>
        [DoNotCaptureVariables]
        public IDatabase CreateDatabase(ConnectionProperties conn)
        {
            CheckNotDisposed();
            // Opens a connection from the given properties to ask the live database about case
            // sensitivity. The boolean maps only to TriState.True or TriState.False, so the new
            // database always gets a definite setting.
            TriState caseSensitive = ZalriLio.SQLCompare.Engine.Database.RetrieveCaseInformationFromLiveDatabase(conn.CreateConnection()) ? TriState.True : TriState.False;
            return new DefaultDatabase(this, conn, caseSensitive);
        }

        /// <summary>
        /// Gets the server with the given name.
        /// </summary>
        public IServer GetServer(string name)
        {
            // Looks the server up by name through the Servers indexer. GetDatabase and the
            // external resolution use it to tell whether a server is already in the model.
            return m_Network.Servers[name];
        }

        /// <summary>
        /// Gets the database with the given name on the given server,
        /// or <c>null</c> if the server is not known.
        /// </summary>
        public IDatabase GetDatabase(string serverName, string databaseName)
        {
            IServer server = GetServer(serverName);
            // When the lookup yields no server the result is null; otherwise the server resolves
            // the database name itself.
            if (server != null)
            {
                return server.GetDatabase(databaseName);
            }
            return null;
        }

        /// <summary>
        /// Gets all resolved database objects in the model.
        /// </summary>
        public ICollection GetDatabaseObjects()
        {
            // Returns the keys of a Hashtable built just for this call. The result is a snapshot
            // of resolved wrappers in no set order, and later model changes do not alter it.
            return GetDatabaseObjectsInternal().Keys;
        }

        /// <summary>
        /// Gets all unresolved objects that are referenced in the model.
        /// </summary>
        public ICollection GetReferencedUnresolvedObjects()
        {
            // Same snapshot approach, covering unresolved wrappers held directly by databases and
            // unresolved targets of the resolved wrappers' outgoing dependencies.
            return GetReferencedUnresolvedObjectsInternal().Keys;
        }
        #endregion

        #region Internal interface

        internal TemporaryFileManager TemporaryFileManager
        {
            get
            {
                CheckNotDisposed();
                return m_TempFileManager;
            }
        }
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// Cleans up.
        /// </summary>
        /// <param name="disposing">If <c>true</c>, this method is called from <see cref="Dispose()"/>.</param>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose does any work. A call with disposing false returns at once
            // and touches neither the members nor the flag.
            if (!disposing)
            {
                return;
            }

            try
            {
                if (!m_Disposed)
                {
                    // The nested finally disposes the network even when disposing the temporary
                    // file manager throws. The outer finally marks the engine disposed in every
                    // case, so a second Dispose does nothing.
                    try
                    {
						if (m_TempFileManager != null)
						{
							m_TempFileManager.Dispose();
						}
                    }
                    finally
                    {
						if (m_Network != null)
						{
							m_Network.Dispose();
						}
                    }
                }
            }
            finally
            {
                m_Disposed = true;
            }
        }
        #endregion

        #region Event wrappers
        private void HandleObjectLoadingStarted(object source, EventArgs args)
        {
            OnObjectLoadingStarted();
        }

        private void HandleObjectLoadingFinished(object source, EventArgs args)
        {
            OnObjectLoadingFinished();
        }

        /// <summary>
        /// Failure events carry their exception in ErrorEventArgs; it is unwrapped and passed to
        /// the base class's failure notification.
        /// </summary>
        private void HandleObjectLoadingFailed(object source, System.IO.ErrorEventArgs args)
        {
            OnObjectLoadingFailed(args.GetException());
        }

        private void HandleStandardResolutionStarted(object source, EventArgs args)
        {
            OnStandardResolutionStarted();
        }

        private void HandleStandardResolutionFinished(object source, EventArgs args)
        {
            OnStandardResolutionFinished();
        }

        private void HandleStandardResolutionFailed(object source, System.IO.ErrorEventArgs args)
        {
            OnStandardResolutionFailed(args.GetException());
        }

        private void HandleParsedResolutionStarted(object source, EventArgs args)
        {
            OnParsedResolutionStarted();
        }

        private void HandleParsedResolutionFinished(object source, EventArgs args)
        {
            // Clean-up runs before OnParsedResolutionFinished, so listeners see the stores already
            // trimmed to the unresolved objects that are still referenced.
            if (m_IsExternalParsedResolutionInvoke)
            {
                CleanUpUnreferencedUnresolvedObjects(GetReferencedUnresolvedObjectsInternal());
            }
            OnParsedResolutionFinished();
        }

        private void HandleParsedResolutionFailed(object source, System.IO.ErrorEventArgs args)
        {
            OnParsedResolutionFailed(args.GetException());
        }

        private void HandleStatus(object source, StatusEventArgs args)
        {
            // Status text and percentage are passed on unchanged.
            OnStatus(args.Message, args.Percentage);
        }

        #endregion

        #region Internal helper utility methods

        /// <summary>
        /// Walks every server and database, skips databases whose DatabaseObjects is null, and keys
        /// each resolved wrapper to itself. Hashtable.Add throws ArgumentException if the same
        /// wrapper, by Equals, is met twice, so each resolved wrapper is expected once across all
        /// databases.
        /// </summary>
        private IDictionary GetDatabaseObjectsInternal()
        {
            IDictionary dboWrappers = new Hashtable();
            foreach(IServer server in Network.Servers)
            {
                foreach(IDatabase db in server.Databases)
                {
                    DatabaseObjects dbos = db.DatabaseObjects;
                    if (dbos != null)
                    {
                        foreach(IDatabaseObjectWrapper wrapper in dbos)
                        {
                            if (!wrapper.IsUnresolvedReference)
                            {
                                dboWrappers.Add(wrapper, wrapper);
                            }
                        }
                    }
                }
            }
            return dboWrappers;
        }

        /// <summary>
        /// Collects two kinds of unresolved wrappers: those listed directly in a database and those
        /// reached as the target of a resolved wrapper's dependency. Example: resolved A depends on
        /// unresolved X, and a database lists unresolved Y, giving {X, Y}; a wrapper reached both
        /// ways appears once.
        /// </summary>
        private IDictionary GetReferencedUnresolvedObjectsInternal()
        {
            IDictionary refUnWrappers = new Hashtable();
            foreach(IServer server in Network.Servers)
            {
                foreach(IDatabase db in server.Databases)
                {
                    DatabaseObjects dbos = db.DatabaseObjects;
                    if (dbos != null)
                    {
                        foreach(IDatabaseObjectWrapper wrapper in dbos)
                        {
                            if (wrapper.IsUnresolvedReference)
                            {
                                // A wrapper already added as a target of an earlier wrapper in
                                // the same pass is not added again.
                                if (!refUnWrappers.Contains(wrapper))
                                {
                                    refUnWrappers.Add(wrapper, wrapper);
                                }
                            }
                            else
                            {
                                foreach(IDependency dep in wrapper.OutgoingDependencies)
                                {
                                    IDatabaseObjectWrapper target = dep.Target;
                                    // Null targets are skipped, and resolved targets are left to
                                    // GetDatabaseObjectsInternal.
                                    if (target != null && target.IsUnresolvedReference)
                                    {
                                        if (!refUnWrappers.Contains(target))
                                        {
                                            refUnWrappers.Add(target, target);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return refUnWrappers;
        }

        /// <summary>
        /// Only an object that implements IUnresolvedObjectStoreProvider and returns a store is
        /// cleaned. The store receives the whole referenced set and decides what to remove.
        /// </summary>
        private void CleanUpUnreferencedUnresolvedObjects(object possibleProvider, IDictionary referenced)
        {
            IUnresolvedObjectStoreProvider provider = possibleProvider as IUnresolvedObjectStoreProvider;
            if (provider != null)
            {
                IUnresolvedObjectStore store = provider.GetUnresolvedObjectStore();
                if (store != null)
                {
                    store.RemoveUnreferenced(referenced);
                }
            }
        }

        /// <summary>
        /// Visits the network, then each server, then each database of that server, so every level
        /// that may hold an unresolved-object store is trimmed against the same referenced set.
        /// </summary>
        private void CleanUpUnreferencedUnresolvedObjects(IDictionary referenced)
        {
            INetwork network = Network;

            CleanUpUnreferencedUnresolvedObjects(network, referenced);

            foreach(IServer server in network.Servers)
            {
                CleanUpUnreferencedUnresolvedObjects(server, referenced);
                foreach(IDatabase db in server.Databases)
                {
                    CleanUpUnreferencedUnresolvedObjects(db, referenced);
                }
            }
        }

        #endregion

        #region Update functionality
        /// <summary>
        /// Occurs on when an update to one or more database wrapper
        /// objects within the engine starts.
        /// </summary>
        public event EventHandler UpdateStarted
        {
            add
            {
                // Subscriptions live in a synchronized EventHandlerSet keyed by one static object
                // per event, instead of in a delegate field.
                m_EventHandlers.AddHandler(s_UpdateStarted, value);
            }
            remove
            {
                m_EventHandlers.RemoveHandler(s_UpdateStarted, value);
            }
        }

        private void OnUpdateStarted()
        {
            m_EventHandlers.Fire(s_UpdateStarted, this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs on when an update to one or more database wrapper
        /// objects within the engine finishes.
        /// </summary>
        public event EventHandler UpdateFinished
        {
            add
            {
                m_EventHandlers.AddHandler(s_UpdateFinished, value);
            }
            remove
            {
                m_EventHandlers.RemoveHandler(s_UpdateFinished, value);
            }
        }

        private void OnUpdateFinished()
        {
            m_EventHandlers.Fire(s_UpdateFinished, this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs on when an update to one or more database wrapper
        /// objects within the engine fails.
        /// </summary>
        public event System.IO.ErrorEventHandler UpdateFailed
        {
            add
            {
                m_EventHandlers.AddHandler(s_UpdateFailed, value);
            }
            remove
            {
                m_EventHandlers.RemoveHandler(s_UpdateFailed, value);
            }
        }

        private void OnUpdateFailed(Exception ex)
        {
            m_EventHandlers.Fire(s_UpdateFailed, this, new System.IO.ErrorEventArgs(ex));
        }

        /// <summary>
        /// Occurs when one or more database objects of the model of the
        /// engine are removed after a call to either
        /// MakeUpToDate() or ResolveDependencies().
        /// </summary>
        public event UpdateEventHandler ObjectsRemoved
        {
            add
            {
                m_EventHandlers.AddHandler(s_ObjectsRemoved, value);
            }
            remove
            {
                m_EventHandlers.RemoveHandler(s_ObjectsRemoved, value);
            }
        }

        private void OnObjectsRemoved(IList objects)
        {
            m_EventHandlers.Fire(s_ObjectsRemoved, this, new UpdateEventArgs(objects));
        }

        /// <summary>
        /// Occurs when one or more database objects of the model of the
        /// engine are modified after a call to either
        /// MakeUpToDate() or ResolveDependencies().
        /// </summary>
        public event UpdateEventHandler ObjectsModified
        {
            add
            {
                m_EventHandlers.AddHandler(s_ObjectsModified, value);
            }
            remove
            {
                m_EventHandlers.RemoveHandler(s_ObjectsModified, value);
            }
        }
        private void OnObjectsModified(IList objects)
        {
            m_EventHandlers.Fire(s_ObjectsModified, this, new UpdateEventArgs(objects));
        }

        /// <summary>
        /// Occurs when one or more database objects are added to the model of the
        /// engine after a call to either
        /// MakeUpToDate() or ResolveDependencies().
        /// </summary>
        public event UpdateEventHandler ObjectsAdded
        {
            add
            {
                m_EventHandlers.AddHandler(s_ObjectsAdded, value);
            }
            remove
            {
                m_EventHandlers.RemoveHandler(s_ObjectsAdded, value);
            }
        }
        private void OnObjectsAdded(IList objects)
        {
            m_EventHandlers.Fire(s_ObjectsAdded, this, new UpdateEventArgs(objects));
        }

        /// <summary>
        /// Start notifications from databases are subscribed along with the others but take no
        /// action.
        /// </summary>
        private void Database_UpdateStarted(object sender, EventArgs args)
        {
        }

        private void Database_UpdateFinished(object sender, EventArgs args)
        {
            // Only databases that report a finished update are collected, and only those get their
            // dependencies re-resolved later in MakeUpToDate.
            m_UpdatedDatabases.Add(sender);
        }

        private void Database_UpdateFailed(object sender, System.IO.ErrorEventArgs args)
        {
            IDatabase db = sender as IDatabase;
            Exception ex = args.GetException();
            // Each failing database adds a non-critical message with its server name, database
            // name and the exception text. Its exception is then recorded for the all-failed check
            // in UpdateDatabaseObjects.
            m_Messages.AddMessage(new Message(MessageCategory.DiagramRefresh, MessageSeverity.NonCriticalError, string.Format(s_Resources.GetString(ERR_DBUPDATEFAILED), 
                db.Server.Name, db.Name, ex.Message), null, ex));
            // The exception list is shared with InitUpdate and UpdateDatabaseObjects, which clear
            // and read it under the same lock.
            lock (m_UpdateExceptionsLock)
            {
                m_UpdateExceptions.Add(ex);
            }
        }

        private void Database_ObjectsRemoved(object sender, UpdateEventArgs args)
        {
            // Each database's reported changes are appended, so after the update loop these lists
            // hold the changes of all databases in the order they were updated.
            m_RemovedObjects.AddRange(args.DatabaseObjects);
        }

        private void Database_ObjectsAdded(object sender, UpdateEventArgs args)
        {
            m_AddedObjects.AddRange(args.DatabaseObjects);
        }

        private void Database_ObjectsModified(object sender, UpdateEventArgs args)
        {
            m_ModifiedObjects.AddRange(args.DatabaseObjects);
        }

        private void InitUpdate()
        {
            // Fresh lists for each run keep changes from an earlier update or resolution from
            // being reported again; the exception list stays one instance and is only cleared.
            m_UpdatedDatabases = new ArrayList();
            m_RemovedObjects = new ArrayList();
            m_AddedObjects = new ArrayList();
            m_ModifiedObjects = new ArrayList();
            lock (m_UpdateExceptionsLock)
            {
                m_UpdateExceptions.Clear();
            }
        }

        /// <summary>
        /// Updates each database in turn, gathering changes and failures through the handlers.
        /// DependencyUpdateException is thrown only when the number of recorded failures equals the
        /// total database count. Example: with three databases and two failures nothing is thrown,
        /// and the one that finished is resolved later.
        /// </summary>
        private void UpdateDatabaseObjects(IAuthenticationTokenProvider provider)
        {
            InitUpdate();

            int databaseCount = 0;

            // The six delegates are created once, so the same instances are attached before and
            // detached after each database.
            EventHandler started = new EventHandler(Database_UpdateStarted);
            EventHandler finished = new EventHandler(Database_UpdateFinished);
            System.IO.ErrorEventHandler failed = new System.IO.ErrorEventHandler(Database_UpdateFailed);
            UpdateEventHandler removed = new UpdateEventHandler(Database_ObjectsRemoved);
            UpdateEventHandler added = new UpdateEventHandler(Database_ObjectsAdded);
            UpdateEventHandler modified = new UpdateEventHandler(Database_ObjectsModified);

            foreach(IServer server in m_Network.Servers)
            {
                databaseCount += server.Databases.Count;
                foreach(IUpdateable db in server.Databases)
                {
                    // Handlers are detached in finally, so a database whose update throws stops
                    // reporting into the engine's lists.
                    try
                    {
                        db.UpdateStarted += started;
                        db.UpdateFinished += finished;
                        db.UpdateFailed += failed;
                        db.ObjectsRemoved += removed;
                        db.ObjectsAdded += added;
                        db.ObjectsModified += modified;

                        db.UpdateDatabaseObjects(provider);
                    }
                    finally
                    {
                        db.UpdateStarted -= started;
                        db.UpdateFinished -= finished;
                        db.UpdateFailed -= failed;
                        db.ObjectsRemoved -= removed;
                        db.ObjectsAdded -= added;
                        db.ObjectsModified -= modified;
                    }
                }
            }

            Exception[] exs;
            // The recorded exceptions are copied under the lock and examined outside it.
            lock (m_UpdateExceptionsLock)
            {
                exs = m_UpdateExceptions.ToArray();
            }

            if (exs.Length == databaseCount)
            {
                // Counts distinct messages. When all failures share one message, the first
                // exception becomes the inner exception; otherwise none is attached. Example:
                // messages A, A, A give the first exception, while A, B give null.
                int pseudoDistinctCount = System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(exs, e => e.Message)));
                Exception innerEx = pseudoDistinctCount == 1 ? System.Linq.Enumerable.FirstOrDefault(exs) : null;
                throw new DependencyUpdateException(s_Resources.GetString(ERR_UPDATEFAILED), innerEx);
            }
        }

        /// <summary>
        /// Re-resolves standard dependencies only for databases that finished updating, using
        /// LoadBehaviour.NotLoadedAndUnresolved.
        /// </summary>
        private void UpdateStandardDependencies()
        {
            foreach(IDatabase db in m_UpdatedDatabases)
            {
                db.ResolveStandardDependencies(LoadBehaviour.NotLoadedAndUnresolved);
            }
        }

        /// <summary>
        /// Runs parsed resolution in two rounds. DefaultDatabase instances get pass 1 in the first
        /// loop and pass 2 in the second, so no database starts pass 2 before every updated
        /// DefaultDatabase has finished pass 1. Other databases resolve in a single call during the
        /// first loop.
        /// </summary>
        private void UpdateParsedDependencies()
        {
            foreach(IDatabase db in m_UpdatedDatabases)
            {
                DefaultDatabase def = db as DefaultDatabase;
                if (def == null)
                {
                    db.ResolveParsedDependencies(LoadBehaviour.NotLoadedAndUnresolved);
                }
                else
                {
                    def.ResolveParsedDependenciesPass1(LoadBehaviour.NotLoadedAndUnresolved);
                }
            }
            foreach(IDatabase db in m_UpdatedDatabases)
            {
                DefaultDatabase def = db as DefaultDatabase;
                if (def != null)
                {
                    def.ResolveParsedDependenciesPass2(LoadBehaviour.NotLoadedAndUnresolved);
                }
            }
        }

        /// <summary>
        /// Set difference by key lookup: old keys missing from the new set count as removed and new
        /// keys missing from the old set count as added. Both are appended to lists that may
        /// already hold changes reported by databases. Example: old {A, B} and new {B, C} add A to
        /// removed and C to added; B is not reported.
        /// </summary>
        private void DiffWrappers(IDictionary oldWrappers, IDictionary newWrappers)
        {
            foreach(IDatabaseObjectWrapper oldWrapper in oldWrappers.Keys)
            {
                if (!newWrappers.Contains(oldWrapper))
                {
                    m_RemovedObjects.Add(oldWrapper);
                }
            }
            foreach(IDatabaseObjectWrapper newWrapper in newWrappers.Keys)
            {
                if (!oldWrappers.Contains(newWrapper))
                {
                    m_AddedObjects.Add(newWrapper);
                }
            }
        }

        /// <summary>
        /// Raises removed, then modified, then added. Each field is cleared after its event so the
        /// engine keeps no reference, while the event arguments receive the lists themselves.
        /// </summary>
        private void FireObjectUpdateEvents()
        {
            OnObjectsRemoved(m_RemovedObjects);
            m_RemovedObjects = null;

            OnObjectsModified(m_ModifiedObjects);
            m_ModifiedObjects = null;

            OnObjectsAdded(m_AddedObjects);
            m_AddedObjects = null;
        }

        /// <summary>
        /// Synchronises the model of the engine to the state of the databases
        /// at the time of this method's execution.
        /// </summary>
        public void MakeUpToDate(IAuthenticationTokenProvider provider)
        {
            // OnUpdateStarted is raised before the try, so an exception from an UpdateStarted
            // listener propagates without an UpdateFailed event.
            CheckNotDisposed();
            OnUpdateStarted();
            try
            {
                // The unresolved set is captured before any database changes, so the later diff
                // can report which unresolved references disappeared or appeared.
                IDictionary oldReferencedUnresolved = GetReferencedUnresolvedObjectsInternal();
                
                // Order matters: objects are reloaded first, which fills m_UpdatedDatabases, and
                // only then are standard and parsed dependencies re-resolved for those databases.
                UpdateDatabaseObjects(provider);
                UpdateStandardDependencies();
                UpdateParsedDependencies();
                
                IDictionary newReferencedUnresolved = GetReferencedUnresolvedObjectsInternal();
                DiffWrappers(oldReferencedUnresolved, newReferencedUnresolved);

                // Trimming happens after the diff has captured both sets, so it cannot change what
                // is reported.
                CleanUpUnreferencedUnresolvedObjects(newReferencedUnresolved);

                // The updated-database list is needed only by the dependency steps and is released
                // before the events fire.
                m_UpdatedDatabases = null;

                FireObjectUpdateEvents();
                OnUpdateFinished();
            }
            catch(Exception ex)
            {
                // A failure in any of these steps raises UpdateFailed and is rethrown unchanged.
                // FireObjectUpdateEvents is not reached, so the gathered changes are not reported.
                OnUpdateFailed(ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike MakeUpToDate, this diffs both resolved objects and unresolved references across
        /// the whole network, not only databases that reported an update.
        /// </summary>
        private void ResolveDependencies()
        {
            CheckNotDisposed();
            try
            {
                OnUpdateStarted();
                InitUpdate();

                // Both sets are captured before reloading, so the two diffs afterwards report
                // changes in resolved objects and in unresolved references separately.
                IDictionary oldDatabaseObjects = GetDatabaseObjectsInternal();
                IDictionary oldReferencedUnresolved = GetReferencedUnresolvedObjectsInternal();

                INetwork network = Network;

                // Objects use NotLoadedOnly, while both dependency passes use ForceLoadAll over
                // the whole network.
                network.LoadObjects(LoadBehaviour.NotLoadedOnly);
                network.ResolveStandardDependencies(LoadBehaviour.ForceLoadAll);
                // This calls the network directly rather than this.ResolveParsedDependencies, so
                // m_IsExternalParsedResolutionInvoke stays false and the clean-up runs once,
                // explicitly, below.
                network.ResolveParsedDependencies(LoadBehaviour.ForceLoadAll);

                DiffWrappers(oldDatabaseObjects, GetDatabaseObjectsInternal());
                IDictionary newReferencedUnresolved = GetReferencedUnresolvedObjectsInternal();
                DiffWrappers(oldReferencedUnresolved, newReferencedUnresolved);

                CleanUpUnreferencedUnresolvedObjects(newReferencedUnresolved);

                FireObjectUpdateEvents();
                OnUpdateFinished();
            }
            catch(Exception ex)
            {
                OnUpdateFailed(ex);
                throw;
            }
        }

        /// <summary>
        /// Adds a database, and its server when none is known, for an external reference, retrying
        /// the connection with tokens from the provider until it succeeds. A server and database
        /// pair whose tokens are unavailable is remembered in m_FailedToAuthenticate and skipped on
        /// later calls during the same resolution.
        /// </summary>
        [DoNotCaptureVariables]
        private void CreateDatabase(IAuthenticationTokenProvider provider, IServer server, string serverName, string databaseName)
        {
            ConnectionProperties conn;
            // With no known server, a new connection starts with integrated security. Otherwise
            // the server's connection properties are copied with only the database changed, so the
            // server's settings carry over.
            if (server == null)
            {
                conn = new ConnectionProperties(serverName, databaseName);
                conn.UseIntegratedSecurity = true;
            }
            else
            {
                conn = new ConnectionProperties(server.ConnectionProperties);
                conn.Database = databaseName;
            }

            // The key is taken before any retry replaces conn, so later lookups match the names
            // the reference asked for.
            ServerDBCombo combo = new ServerDBCombo(conn);
            if (m_FailedToAuthenticate.Contains(combo))
            {
                return;
            }

            bool connected = false;
            try
            {
                // The loop ends only when RetrieveServerDetails succeeds or an exception leaves
                // it.
                do
                {
                    try
                    {
                        conn.RetrieveServerDetails();
                        connected = true;
                    }
                    catch (System.Data.SqlClient.SqlException ex)
                    {
                        int errorNumber = ex.Number;
                        // Only SqlException numbers from 18450 to 18489, from 4060 to 4064, or
                        // exactly 11 lead to a retry with new tokens; any other number goes to the
                        // caller. Example: 4061 retries and 4065 is rethrown.
                        if ((errorNumber < 18450 || errorNumber > 18489) && (errorNumber < 4060 || errorNumber > 4064) && errorNumber != 11)
                        {
                            throw;
                        }
                        // Without a provider no tokens can be obtained. This exception is caught
                        // below and records the pair as failed.
                        if (provider == null)
                        {
                            throw new AuthenticationTokensUnavailableException(conn.Server, conn.Database);
                        }
                        // A copy is made before FixDatabase and the provider fill it in, so the
                        // properties used in the failed attempt are not changed in place.
                        conn = new ConnectionProperties(conn);
                        conn.FixDatabase();
                        provider.GetAuthenticationTokens(conn);
                    }
                }
                while (!connected);

                if (server == null)
                {
                    // The server is created only after a successful connection, from the
                    // properties that actually worked.
                    server = Network.CreateAndAddServer(conn);
                }
                IDatabase db = server.CreateAndAddDatabase(conn);
            }
            catch (AuthenticationTokensUnavailableException)
            {
                // Recording the pair lets later wrappers that name the same server and database
                // return early instead of asking for tokens again.
                m_FailedToAuthenticate[combo] = combo;
            }
        }

        /// <summary>
        /// Attempts to resolve external dependencies using information from the
        /// authentication token provider.
        /// </summary>
        /// <param name="provider">Provides authentication information.</param>
        /// <param name="unresolvedWrappers">The unresolved dependency wrappers that mean the diagram
        /// is not fully connected.</param>
        public void ResolveDependencies(IAuthenticationTokenProvider provider, ICollection unresolvedWrappers)
        {
            CheckNotDisposed();

            try
            {
                // A fresh table per call means a failed authentication is remembered only within
                // this call. The finally sets it back to null, and the private CreateDatabase
                // relies on it being set.
                m_FailedToAuthenticate = new Hashtable();

                int unprocessed = 0;
                System.Data.SqlClient.SqlException lastSqlException = null;

                // A wrapper is skipped when it is resolved, when it lacks a qualified name or a
                // server or database part, or when its database is already in the model. Only the
                // remaining wrappers create a database.
                foreach(IDatabaseObjectWrapper wrapper in unresolvedWrappers)
                {
                    try
                    {
                        if (!wrapper.IsUnresolvedReference)
                        {
                            continue;
                        }

                        DatabaseObjectName qualifiedName = wrapper.QualifiedName;
                        if (qualifiedName == null)
                        {
                            continue;
                        }

                        string qServerName = qualifiedName.Server;
                        string qDatabaseName = qualifiedName.Database;
                        if (qServerName == null || qDatabaseName == null)
                        {
                            continue;
                        }

                        IDatabase db = GetDatabase(qServerName, qDatabaseName);
                        if (db != null)
                        {
                            continue;
                        }

                        IServer server = GetServer(qServerName);
                        if (server != null)
                        {
                            // A known server lends its connection settings. An unknown server is
                            // passed by name, so a connection using integrated security is built
                            // for it.
                            CreateDatabase(provider, server, null, qDatabaseName);
                        }
                        else
                        {
                            CreateDatabase(provider, null, qServerName, qDatabaseName);
                        }
                    }
                    catch (System.Data.SqlClient.SqlException sqlEx)
                    {
                        // An SQL failure for one wrapper is logged as a non-critical message and
                        // counted, and the loop moves on to the next wrapper.
                        Messages.AddMessage(new Message(
                            MessageCategory.ResolveExternalReferences,
                            MessageSeverity.NonCriticalError,
                            string.Format(s_Resources.GetString(ERR_CANNOTRESOLVEEXTERNAL), wrapper.QualifiedName, sqlEx.Message),
                            sqlEx.Message,
                            sqlEx));
                        lastSqlException = sqlEx;
                        unprocessed++;

                        continue;
                    }
                }

                // The last SqlException is rethrown only when every wrapper failed that way; a
                // skipped or successful wrapper prevents it. Example: three wrappers with three
                // failures rethrow, while two failures and one skip continue to the full
                // resolution.
                if (lastSqlException != null && unresolvedWrappers.Count == unprocessed)
                {
                    throw lastSqlException;
                }

                // After new databases are added, the whole network is reloaded and diffed, and
                // object changes are reported through the update events.
                ResolveDependencies();
            }
            finally
            {
                m_FailedToAuthenticate = null;
            }
        }

        /// <summary>
        /// Attempts to resolve an external dependency using information from the
        /// authentication token provider.
        /// </summary>
        /// <param name="provider">Provides authentication information.</param>
        /// <param name="unresolved">The unresolved dependency wrapper that means the diagram
        /// is not fully connected.</param>
        public void ResolveDependencies(IAuthenticationTokenProvider provider, IDatabaseObjectWrapper unresolved)
        {
            // A single wrapper goes through the collection overload. With a count of one, any
            // SqlException raised for it is rethrown.
            CheckNotDisposed();
            IList wrappers = new ArrayList();
            wrappers.Add(unresolved);
            ResolveDependencies(provider, wrappers);
        }
        #endregion

        #region Resource managed strings
        /// <summary>
        /// Messages are looked up by these keys in the resources for DependencyViewerEngine.
        /// </summary>
        private static readonly ResourceManager s_Resources = new ResourceManager(typeof(DependencyViewerEngine));

        private const string ERR_DISPOSED = "ERR_DISPOSED";
        private const string ERR_DBUPDATEFAILED = "ERR_DBUPDATEFAILED";
        private const string ERR_UPDATEFAILED = "ERR_UPDATEFAILED";
        private const string ERR_CANNOTRESOLVEEXTERNAL = "ERR_CANNOTRESOLVEEXTERNAL";
        #endregion

        #region Private data

        /// <summary>
        /// Key for m_FailedToAuthenticate. Two keys are equal when both server and database strings
        /// match exactly under a case-sensitive ==, and a null part hashes as 0. Example: server S
        /// with database D and server s with database D are different keys.
        /// </summary>
        private class ServerDBCombo
        {
            readonly string m_Database;
            readonly string m_Server;

            internal ServerDBCombo(ConnectionProperties conn)
            {
                m_Server = conn.Server;
                m_Database = conn.Database;
            }

            public override bool Equals(object obj)
            {
                ServerDBCombo other = obj as ServerDBCombo;
                return m_Server == other.m_Server && m_Database == other.m_Database;
            }

            public override int GetHashCode()
            {
                return (m_Server == null ? 0 : m_Server.GetHashCode()) ^ (m_Database == null ? 0 : m_Database.GetHashCode());
            }
        }

        private readonly TemporaryFileManager m_TempFileManager;
        private EngineOptions m_Options;
        private readonly Messages m_Messages;

        /// <summary>
        /// Assigned in both constructors; the stream constructor replaces the network created by
        /// the chained constructor.
        /// </summary>
        private readonly INetwork m_Network;
        /// <summary>
        /// True only while the public ResolveParsedDependencies is running.
        /// </summary>
        private bool m_IsExternalParsedResolutionInvoke;

        /// <summary>
        /// Per-run state: created by InitUpdate, filled by the database handlers and DiffWrappers,
        /// and set to null once used or reported.
        /// </summary>
        private IList m_UpdatedDatabases;
        private ArrayList m_RemovedObjects;
        private ArrayList m_AddedObjects;
        private ArrayList m_ModifiedObjects;

        /// <summary>
        /// Guarded by m_UpdateExceptionsLock. Database failure handlers add to it, and update runs
        /// clear and read it.
        /// </summary>
        private readonly List<Exception> m_UpdateExceptions = new List<Exception>();
        private readonly object m_UpdateExceptionsLock = new object();
        /// <summary>
        /// Non-null only during the public ResolveDependencies call.
        /// </summary>
        private IDictionary m_FailedToAuthenticate;

        private bool m_Disposed;

        /// <summary>
        /// Handlers for the six update events live here, keyed by the static objects below.
        /// </summary>
        private readonly EventHandlerSet m_EventHandlers = EventHandlerSet.Synchronized(new EventHandlerSet());
        private static readonly object s_UpdateStarted = new object();
        private static readonly object s_UpdateFinished = new object();
        private static readonly object s_UpdateFailed = new object();
        private static readonly object s_ObjectsRemoved = new object();
        private static readonly object s_ObjectsAdded = new object();
        private static readonly object s_ObjectsModified = new object();
        #endregion
    }
}
