/*
 * Wraps one dependency viewer engine that holds servers, databases and their objects for the
 * documentation project. RefreshDatabases puts a live database's server and database into the
 * engine when they are not there yet, then loads objects; dependency resolution and the object
 * queries then work on what the engine holds. GetObjects builds on GetIDatabaseObjectWrappers, and
 * Dispose releases the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DependencyViewer.Engine;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Project;
using ConnectionProperties = ZalriLio.DependencyViewer.Engine.ConnectionProperties;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// Keeps one dependency viewer model of every database the project documents: databases are
    /// added and their objects loaded by RefreshDatabases, dependencies resolved on request.
    /// </summary>
    internal class DependencyViewerManager : IDependencyViewerManager, IDisposable
    {
        private readonly DependencyViewerEngine m_Engine = new DependencyViewerEngine();

        /// <summary>
        /// Only live databases can be added; any other source gives false.
        /// </summary>
        public bool RefreshDatabases(IDataSource dataSource, ICancellable cancellable)
        {
            var source = dataSource as LiveDatabaseSource;
            if (source == null)
            {
                return false;
            }

            // Integrated security connects with server and database only; otherwise the source's
            // user name and password go with the connection.
            var connection = source.IntegratedSecurity
                ? new ConnectionProperties(source.ServerName, source.DatabaseName)
                : new ConnectionProperties(source.ServerName, source.DatabaseName, source.UserName, source.Password);
            // An existing server of that name is reused, so a second database on the same server
            // is added under it rather than under a new server.
            IServer server = m_Engine.GetServer(source.ServerName) ?? m_Engine.Network.CreateAndAddServer(connection);
            if (server.GetDatabase(source.DatabaseName) == null)
            {
                server.CreateAndAddDatabase(connection);
            }
            m_Engine.LoadObjects(LoadBehaviour.NotLoadedOnly);
            return true;
        }

        public void ResolveDependencies(bool clearExistingDependencies)
        {
            if (clearExistingDependencies)
            {
                m_Engine.ClearDependencies();
            }
            // Standard dependencies are resolved before parsed ones, both with the NotLoadedOnly
            // behaviour.
            m_Engine.ResolveStandardDependencies(LoadBehaviour.NotLoadedOnly);
            m_Engine.ResolveParsedDependencies(LoadBehaviour.NotLoadedOnly);
        }

        public void ClearDependencies()
        {
            m_Engine.ClearDependencies();
        }

        /// <summary>
        /// Empty for a database that was never added.
        /// </summary>
        public IList<IDatabaseObjectWrapper> GetIDatabaseObjectWrappers(ProjectItem item, bool includeSystemObjects)
        {
            IDatabase database = m_Engine.GetDatabase(item.ServerName, item.DatabaseName);
            if (database == null)
            {
                return new List<IDatabaseObjectWrapper>();
            }
            // System objects are dropped unless includeSystemObjects is set.
            return database.DatabaseObjects.Cast<IDatabaseObjectWrapper>()
                .Where(idow => includeSystemObjects || !idow.IsSystemObject)
                .ToList();
        }

        /// <summary>
        /// The documentable objects of the database, as project objects.
        /// </summary>
        public HashSet<DatabaseObject> GetObjects(ProjectItem item, bool includeSystemObjects)
        {
            // Only objects that IsValidDocObjToDocument accepts are kept, each marked selected;
            // because DatabaseObject equality uses object type and bracketed name, objects sharing
            // both become one entry in the set.
            return new HashSet<DatabaseObject>(GetIDatabaseObjectWrappers(item, includeSystemObjects)
                .Where(RenderMasterWrapper.IsValidDocObjToDocument)
                .Select(idow => new DatabaseObject(idow, true)));
        }

        public void Dispose()
        {
            m_Engine.Dispose();
        }
    }
}
