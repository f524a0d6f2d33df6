/*
 * Manages dependency data. It refreshes databases from a data source under cancellation, resolves
 * or clears dependencies, and returns a ProjectItem's objects either as a list of wrappers or as a
 * set, with system objects only when asked for.
 */
using System.Collections.Generic;
using ZalriLio.DependencyViewer.Engine;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine
{
    public interface IDependencyViewerManager
    {
        bool RefreshDatabases(IDataSource dataSource, ICancellable cancellable);
        void ResolveDependencies(bool clearExistingDependencies);
        void ClearDependencies();
        IList<IDatabaseObjectWrapper> GetIDatabaseObjectWrappers(ProjectItem item, bool includeSystemObjects);
        HashSet<DatabaseObject> GetObjects(ProjectItem item, bool includeSystemObjects);
    }
}
