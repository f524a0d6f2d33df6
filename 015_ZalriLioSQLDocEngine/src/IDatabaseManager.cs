/*
 * Tracks a project's databases. It lists them as ProjectItems, and forceRefresh can force a fresh
 * list. It reports whether and when each database was registered, looks up its Database or
 * ProjectItem by name, and registers one asynchronously under an ICancellable. For a registration
 * already under way, IsDatabaseRegistering returns that ICancellable through its out parameter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine
{
    public interface IDatabaseManager
    {
        List<ProjectItem> GetDatabaseList(bool forceRefresh = false);
        bool IsDatabaseRegistered(string databaseName);
        bool IsDatabaseRegistering(string databaseName, out ICancellable cancellable);
        DateTime WhenWasDatabaseRegistered(string databaseName);
        Database GetDatabase(string databaseName);
        ProjectItem GetProjectItem(string databaseName);
        Task<Database> RegisterDatabase(string databaseName, ICancellable cancellable);
        void SetDatabaseList(IEnumerable<ProjectItem> items);
    }
}
