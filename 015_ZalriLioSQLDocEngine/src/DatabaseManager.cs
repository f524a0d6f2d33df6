/*
 * Lists the server's databases as project items, and registers each one with the comparison engine
 * on a background task that callers share. RegisterDatabase stores a Registration under the lock
 * before its task runs, so concurrent calls for one name get the same task. The query methods look
 * up that entry and read the state of its task. A failed task removes its own entry, so afterwards
 * the database counts as neither registered nor registering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Utils;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// The databases of the project's server and their registration with the comparison engine.
    /// Each database is registered once; later calls share the first registration.
    /// </summary>
    public class DatabaseManager : IDatabaseManager
    {
        private readonly IProject m_Project;
        private readonly SQLServerEx m_Server;
        /// <summary>
        /// Keyed by database name with the default, case-sensitive comparer. An entry stays while
        /// its task runs and after it succeeds, and is removed if the task fails.
        /// </summary>
        private readonly Dictionary<string, Registration> m_Registrations = new Dictionary<string, Registration>();
        private readonly object m_Lock = new object();
        /// <summary>
        /// Null until the list is first read or set; while it is null, GetProjectItem falls back to
        /// the project's items.
        /// </summary>
        private List<ProjectItem> m_Items;

        public DatabaseManager(IProject project, SQLServerEx server)
        {
            m_Project = project;
            m_Server = server;
        }

        /// <summary>
        /// Lists the server's databases, reusing the project's item for a database it holds.
        /// The list is read from the server once, or again when forced.
        /// </summary>
        public List<ProjectItem> GetDatabaseList(bool forceRefresh = false)
        {
            if (m_Items == null || forceRefresh)
            {
                var items = new List<ProjectItem>();
                foreach (SQLDatabase database in m_Server.GetDatabasesEx(true, -1))
                {
                    IDataSource dataSource = DataSourceUtils.GetDataSource(m_Server, database);
                    // A database the project already holds keeps that existing item; any other
                    // database gets a new item.
                    items.Add(m_Project.GetItem(dataSource) ?? new ProjectItem(dataSource));
                }
                m_Items = items;
            }
            return m_Items;
        }

        public void SetDatabaseList(IEnumerable<ProjectItem> items)
        {
            m_Items = new List<ProjectItem>(items);
        }

        public ProjectItem GetProjectItem(string databaseName)
        {
            return (m_Items ?? m_Project.AllProjectItems).FirstOrDefault(item => item.DatabaseName == databaseName);
        }

        public bool IsDatabaseRegistered(string databaseName)
        {
            Registration registration = Find(databaseName);
            // A task that is still running does not count.
            return registration != null && registration.Task.Status == TaskStatus.RanToCompletion;
        }

        public bool IsDatabaseRegistering(string databaseName, out ICancellable cancellable)
        {
            Registration registration = Find(databaseName);
            if (registration != null && !registration.Task.IsCompleted)
            {
                cancellable = registration.Cancellable;
                return true;
            }
            cancellable = null;
            return false;
        }

        /// <summary>
        /// DateTime.MinValue when the database is not registered.
        /// </summary>
        public DateTime WhenWasDatabaseRegistered(string databaseName)
        {
            Registration registration = Find(databaseName);
            return registration != null ? registration.When : DateTime.MinValue;
        }

        public Database GetDatabase(string databaseName)
        {
            // Result is read only once the task has completed, so it does not block.
            return IsDatabaseRegistered(databaseName) ? Find(databaseName).Task.Result : null;
        }

        /// <summary>
        /// A failed registration is dropped, so a later call tries again. The engine's status
        /// messages go to the cancellable's Status handler.
        /// </summary>
        public Task<Database> RegisterDatabase(string databaseName, ICancellable cancellable)
        {
            // The item is looked up before the lock is taken, and an unknown name throws at once
            // instead of returning a failed task.
            ProjectItem item = GetProjectItem(databaseName);
            if (item == null)
            {
                throw new SQLDocEngineException("The database " + databaseName + " is not in the project");
            }
            lock (m_Lock)
            {
                Registration registration;
                // A later call for a name that is already present gets the first task, and its own
                // cancellable is ignored. Status messages therefore go only to the first caller's
                // handler.
                if (!m_Registrations.TryGetValue(databaseName, out registration))
                {
                    registration = new Registration(cancellable);
                    m_Registrations[databaseName] = registration;
                    // The entry is stored before the task starts. The task's failure path takes
                    // the same lock, so its removal waits until this block ends and always finds
                    // the entry.
                    registration.Task = Register(item, registration);
                }
                return registration.Task;
            }
        }

        private Registration Find(string databaseName)
        {
            lock (m_Lock)
            {
                Registration registration;
                return m_Registrations.TryGetValue(databaseName, out registration) ? registration : null;
            }
        }

        private Task<Database> Register(ProjectItem item, Registration registration)
        {
            ICancellable cancellable = registration.Cancellable;
            return Task.Run(() =>
            {
                var database = new Database();
                // The handler reads cancellable.Status on each message, so a handler attached
                // after registration starts still receives later messages.
                database.Status = (sender, args) =>
                {
                    StatusEventHandler status = cancellable == null ? null : cancellable.Status;
                    if (status != null)
                    {
                        status(sender, args);
                    }
                };
                try
                {
                    // The cast expects a live database source; any other kind throws here and
                    // takes the failure path.
                    database.RegisterForDependencyViewer(((LiveDatabaseSource)item.DataSource).ToConnectionProperties(), Options.Default);
                }
                catch
                {
                    lock (m_Lock)
                    {
                        // Removing the entry before rethrowing lets the next RegisterDatabase call
                        // start afresh, while callers already holding this task see it fault.
                        m_Registrations.Remove(item.DatabaseName);
                    }
                    throw;
                }
                // When is set only on success, so it stays MinValue while registration runs.
                registration.When = DateTime.Now;
                return database;
            });
        }

        private sealed class Registration
        {
            internal Registration(ICancellable cancellable)
            {
                Cancellable = cancellable;
            }

            internal Task<Database> Task { get; set; }
            internal ICancellable Cancellable { get; }
            internal DateTime When { get; set; } = DateTime.MinValue;
        }
    }
}
