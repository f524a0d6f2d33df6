/*
 * Produces documentation for a project's selected databases and answers the preview's page
 * requests. A run first registers each selected database with the comparison engine's database
 * manager and the dependency viewer, then resolves dependencies. It then builds a node tree of the
 * included objects, each decorated with what it uses and is used by, and passes that tree in a
 * render context to a producer, which writes the output and returns its entry path. The engine
 * keeps that path, so GetPathToGeneratedDocument and HasBeenDocumented reflect the last run, and
 * it keeps the running executor, so CancelOperation can reach it. The static helpers for a
 * one-database tree, the foreign key lookup, dependency decoration and scripting can be called
 * without a run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalriLio.DependencyViewer.Engine;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Deployment;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Usage;
using ZalriLio.SQLDoc.Engine.Utils;
using Table = ZalriLio.SQLCompare.Engine.Table;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// Documents a project: registers each selected database with the comparison engine and the
    /// dependency viewer, builds the object tree, and hands it to the producer of the project's
    /// output style. Also answers the preview host's page requests. A host supplies the progress
    /// executor by overriding DocumentProject.
    /// </summary>
    public abstract class DocumentationEngine : IDocumentationEngine
    {
        /// <summary>
        /// The folder of stylesheets, scripts and images shipped beside the assembly.
        /// </summary>
        public static readonly string PathToResources = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Style1");

        /// <summary>
        /// May be null; each use goes through a null-conditional call, so usage reporting is simply
        /// skipped.
        /// </summary>
        private readonly ISQLDocUsage m_Usage;
        /// <summary>
        /// Lives as long as the engine: Dispose disposes it and OnOutOfMemory clears its
        /// dependencies.
        /// </summary>
        private readonly DependencyViewerManager m_DependencyViewerManager = new DependencyViewerManager();
        /// <summary>
        /// Null until SetDatabaseManager runs; DocumentProject creates one from the project's
        /// server only when none is set, otherwise it keeps the existing one.
        /// </summary>
        private IDatabaseManager m_DatabaseManager;
        /// <summary>
        /// The executor of the run in progress, and null outside a run.
        /// </summary>
        private ICancellable m_Running;
        /// <summary>
        /// Entry path returned by the last successful produce step; it is cleared at the start of
        /// each run, so a run that fails before producing leaves it null.
        /// </summary>
        private string m_PathToGeneratedDocument;

        protected DocumentationEngine(ISQLDocUsage usageSession)
        {
            m_Usage = usageSession;
        }

        public virtual UriHelper UriHelper { get; } = new UriHelper();

        public IDatabaseManager DatabaseManager
        {
            get { return m_DatabaseManager; }
        }

        public IDependencyViewerManager DependencyViewerManager
        {
            get { return m_DependencyViewerManager; }
        }

        public StatusEventHandler Status { get; set; }

        public void CancelOperation()
        {
            // Does nothing when no run is in progress.
            m_Running?.CancelOperation();
        }

        public bool RefreshDatabases(IDataSource datasource, ICancellable cancel)
        {
            return m_DependencyViewerManager.RefreshDatabases(datasource, cancel);
        }

        public List<ProjectItem> GetDatabases(IProject project, SQLServerEx server)
        {
            // Uses a separate manager, so the engine's own DatabaseManager is not replaced.
            return new DatabaseManager(project, server).GetDatabaseList(true);
        }

        public void SetDatabaseManager(IProject project, SQLServerEx server)
        {
            m_DatabaseManager = new DatabaseManager(project, server);
            m_Usage?.ReportProductUsage(SQLDocProductUsageEventType.ServerConnected);
        }

        public bool HasBeenDocumented(IProject project)
        {
            string path = GetPathToGeneratedDocument(project);
            // The entry path counts as documented whether it names a file or a folder.
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>
        /// The entry file of the last run, or where the project's producer would write it.
        /// </summary>
        public string GetPathToGeneratedDocument(IProject project)
        {
            if (m_PathToGeneratedDocument != null)
            {
                return m_PathToGeneratedDocument;
            }
            // With no run recorded, a render context over a bare project node with no lookup is
            // built only so the factory can pick the project's producer and report where its entry
            // file would go.
            var render = new RenderContext(false, PathToResources, project, false, new ProjectNode(project), null, UriHelper);
            return ProducerFactory.GetProducer(render).EntryFilePath();
        }

        public bool CanGenerateDocumenation(OutputStyle style)
        {
            return ProducerFactory.TestToSeeIfSupportFilesAreValid(style);
        }

        /// <summary>
        /// Failures while answering become the error page.
        /// </summary>
        public APIResponse HtmlPageStream(IProject project, APIRequest request)
        {
            try
            {
                // Any exception, from routing or from the preview API, is turned into the error
                // page instead of reaching the host.
                return new Dispatcher(new HtmlPreviewStreamApi(project, this), this, project).Dispatch(request);
            }
            catch (Exception ex)
            {
                return ErrorPageStream(project, ex);
            }
        }

        public APIResponse ErrorPageStream(IProject project, Exception ex)
        {
            return new HtmlPreviewStreamApi(project, this).GetError(ex);
        }

        public ProgressExecResult GoDocument(IProject project, string serverName)
        {
            return DocumentProject(project, serverName);
        }

        protected abstract ProgressExecResult DocumentProject(IProject project, string serverName);

        /// <summary>
        /// Runs three tasks on the executor: register the selected databases, resolve their
        /// dependencies, produce the documentation. A failure stops the run and is handed to the
        /// executor's WorkerThreadExceptionEvent.
        /// </summary>
        protected ProgressExecResult DocumentProject(SimpleProgressTaskExecutor executor, IProject project, string serverName)
        {
            if (m_DatabaseManager == null)
            {
                SetDatabaseManager(project, DataSourceUtils.GetSQLServer(project));
            }
            // The selection is copied once, so the registration task and the tree built in the
            // last task work on the same items.
            List<ProjectItem> items = project.SelectedProjectItems.ToList();
            // Cancellable of the first task, which is also handed to every registration and
            // refresh call inside it.
            var registration = new BasicCancellable();
            // The producer serves both as the third task's cancellable and as the writer of the
            // output.
            var producer = new TrackedRendererProducer();
            // Set before Run, so CancelOperation can reach the executor while the tasks execute.
            m_Running = executor;
            // Cleared so that a run that stops before producing does not report the previous run's
            // output.
            m_PathToGeneratedDocument = null;

            executor.AddTask("Registering databases", registration, () =>
            {
                // One step per database: with 4 items the tracker's upper limit is 4 and each
                // Increment advances it by one.
                var tracker = new ProgressPercentageTracker(registration) { UpperLimit = items.Count };
                foreach (ProjectItem item in items)
                {
                    tracker.Message = "Registering " + item.DatabaseName;
                    // The asynchronous registration is waited on synchronously, because the task
                    // body is a synchronous delegate.
                    m_DatabaseManager.RegisterDatabase(item.DatabaseName, registration).GetAwaiter().GetResult();
                    m_DependencyViewerManager.RefreshDatabases(item.DataSource, registration);
                    tracker.Increment();
                }
            });
            // Runs after every selected database is registered and refreshed, because BuildTree
            // decorates nodes with these resolved dependencies.
            executor.AddTask("Resolving dependencies", null, () => m_DependencyViewerManager.ResolveDependencies(false));
            executor.AddTask("Generating documentation", producer, () =>
            {
                DBONodeHelper dbonHelper = BuildTree(project, serverName, items);
                // The fourth argument is true only when more than one database is selected.
                var render = new RenderContext(false, PathToResources, project, items.Count > 1, dbonHelper.DatabaseObjectNodeRoot, dbonHelper.NodeLookup, UriHelper);
                Content content = TaggedNode.BuildTreeFromNode(dbonHelper.DatabaseObjectNodeRoot);
                // The returned entry path is what GetPathToGeneratedDocument reports from now on.
                m_PathToGeneratedDocument = producer.Produce(new ProgressPercentageTracker(producer), render, content);
            });

            ProgressExecResult result = executor.Run();
            // Cleared whatever the result, so a later CancelOperation does not reach a finished
            // executor.
            m_Running = null;
            if (result == ProgressExecResult.Success)
            {
                // Usage is reported only for a successful run.
                m_Usage?.ReportProductUsage(SQLDocProductUsageEventType.DocumentationGenerated);
            }
            return result;
        }

        /// <summary>
        /// The tree of the selected databases with their objects, less what the project excludes,
        /// decorated with the dependency viewer's objects and their dependencies.
        /// </summary>
        private DBONodeHelper BuildTree(IProject project, string serverName, IList<ProjectItem> items)
        {
            foreach (ProjectItem item in items)
            {
                // Each item's DatabaseObjects is replaced with the viewer's non-system objects
                // before the tree helper is created.
                FillDatabaseObjects(m_DependencyViewerManager, item, false);
            }
            var dbonHelper = new DBONodeHelper(serverName, project);
            DatabaseObjectNode root = dbonHelper.DatabaseObjectNodeRoot;
            // The server node is marked as included explicitly.
            root.GetServerNode().IsIncluded = true;

            var wrappersByItem = new Dictionary<ProjectItem, IList<IDatabaseObjectWrapper>>();
            foreach (ProjectItem item in items)
            {
                DatabaseNode databaseNode = dbonHelper.FindDatabaseNodeFromRoot(item.DatabaseName);
                // Attaches the comparison engine's database for this name to the node.
                databaseNode.Database = m_DatabaseManager.GetDatabase(item.DatabaseName);
                databaseNode.IsIncluded = true;
                // The wrappers are kept per item, so the foreign key lookup can be built over all
                // the selected databases.
                wrappersByItem[item] = m_DependencyViewerManager.GetIDatabaseObjectWrappers(item, false);
                dbonHelper.DecorateWithObjectWrappers(databaseNode, wrappersByItem[item]);
                foreach (DatabaseObjectNode node in databaseNode.ListChildrenOfThisType(DatabaseObjectNode.NodeTypes.DatabaseObject))
                {
                    // Excluded nodes are only flagged here; they stay in the tree until
                    // PruneExcludedNodes runs at the end.
                    if (project.IsExcluded(serverName, item.DatabaseName, node.DatabaseObject))
                    {
                        node.IsIncluded = false;
                    }
                }
            }
            // Called once every database node has been decorated and flagged.
            dbonHelper.InitMaps();

            var foreignKeyLookup = new Dictionary<ForeignKey, Table>();
            // Every selected database's wrappers are flattened into one list, so the lookup covers
            // them all at once.
            PopulateForeignKeyLookup(foreignKeyLookup, wrappersByItem.Values.SelectMany(wrappers => wrappers).ToList());
            List<DatabaseObjectNode> documented = dbonHelper.GetObjectNodesBeingDocumented().ToList();
            foreach (ProjectItem item in items)
            {
                // Each database's documented nodes are decorated with that database's item;
                // external references are not treated as internal.
                DecorateNodesWithDependencies(project, item, foreignKeyLookup, documented.Where(node => node.DatabaseName == item.DatabaseName), false);
            }
            // Pruning comes last, after inclusion flags and dependencies are set.
            dbonHelper.PruneExcludedNodes();
            return dbonHelper;
        }

        /// <summary>
        /// A tree of one database for the preview, its objects decorated with the dependency
        /// viewer's.
        /// </summary>
        public static DBONodeHelper SetUpTemporaryTree(IDocumentationEngine engine, IProject project, ProjectItem item, bool includeSystemObjects)
        {
            // includeSystemObjects is applied both to the objects filled into the item and to the
            // wrappers, so the two sets agree.
            FillDatabaseObjects(engine.DependencyViewerManager, item, includeSystemObjects);
            var dbonHelper = new DBONodeHelper(item.ServerName, project, item);
            dbonHelper.DecorateWithObjectWrappers(dbonHelper.FindDatabaseNodeFromRoot(item.DatabaseName),
                engine.DependencyViewerManager.GetIDatabaseObjectWrappers(item, includeSystemObjects));
            dbonHelper.InitMaps();
            return dbonHelper;
        }

        public DatabaseObjectNode FindNodeFromDatabaseObject(IProject project, ProjectItem item, DatabaseObject databaseObject, DBONodeHelper optionalDbon = null)
        {
            // Without optionalDbon, a new one-database tree without system objects is built on
            // every call.
            DBONodeHelper dbonHelper = optionalDbon ?? SetUpTemporaryTree(this, project, item, false);
            return dbonHelper.FindDatabaseObjectNodeFromRoot(item.ServerName, item.DatabaseName, databaseObject);
        }

        /// <summary>
        /// Maps each foreign key to the table that holds it.
        /// </summary>
        public static void PopulateForeignKeyLookup(Dictionary<ForeignKey, Table> foreignKeyLookup, IList<IDatabaseObjectWrapper> wrappers)
        {
            foreach (IDatabaseObjectWrapper idow in wrappers)
            {
                // Wrappers with no object, or with an object that is not a table, are skipped.
                var table = idow.Object == null ? null : idow.Object.Wrapped as Table;
                if (table == null)
                {
                    continue;
                }
                foreach (ForeignKey foreignKey in table.ForeignKeys)
                {
                    // The indexer is used, so a foreign key seen twice keeps the last table
                    // instead of throwing.
                    foreignKeyLookup[foreignKey] = table;
                }
            }
        }

        /// <summary>
        /// Sets what each node uses and is used by; a node with no dependency viewer object gets
        /// empty lists.
        /// </summary>
        public static void DecorateNodesWithDependencies(IProject project, ProjectItem item, Dictionary<ForeignKey, Table> foreignKeyLookup, IEnumerable<DatabaseObjectNode> nodes, bool treatExternalReferencesAsInternal)
        {
            foreach (DatabaseObjectNode node in nodes)
            {
                // Nodes with no wrapper get empty results, so their Uses and UsedBy are never left
                // null.
                if (node.ObjectWrapper == null)
                {
                    node.UsedBy = new SQLDocDependencyResult();
                    node.Uses = new SQLDocDependencyResult();
                    continue;
                }
                node.UsedBy = RenderMasterWrapper.GetDependencyUsedBy(project, item, node, foreignKeyLookup, treatExternalReferencesAsInternal);
                node.Uses = RenderMasterWrapper.GetDependencyUses(project, item, node, treatExternalReferencesAsInternal);
            }
        }

        /// <summary>
        /// The object's creation script from the comparison engine, or null when it has none.
        /// </summary>
        public static string GetSqlScript(IDatabaseObject databaseObject)
        {
            if (databaseObject == null)
            {
                return null;
            }
            // The object is scripted with the comparison engine's default options.
            Regions regions = new Work().ScriptObject(databaseObject, Options.Default);
            var script = new StringBuilder();
            // Blank regions are skipped and the rest are joined by single newlines, so regions
            // "A", " " and "B" give "A\nB".
            foreach (Region region in regions.Where(region => !string.IsNullOrWhiteSpace(region.SQL)))
            {
                if (script.Length > 0)
                {
                    script.Append("\n");
                }
                script.Append(region.SQL);
            }
            // An object whose regions are all blank yields null rather than an empty string.
            return script.Length > 0 ? script.ToString() : null;
        }

        /// <summary>
        /// Memory is given back by dropping the resolved dependencies.
        /// </summary>
        public void OnOutOfMemory()
        {
            m_DependencyViewerManager.ClearDependencies();
        }

        public void Dispose()
        {
            m_DependencyViewerManager.Dispose();
        }

        private static void FillDatabaseObjects(IDependencyViewerManager manager, ProjectItem item, bool includeSystemObjects)
        {
            // A new collection replaces the item's list, so objects from an earlier fill do not
            // linger.
            var databaseObjects = new Project.DatabaseObjects();
            foreach (DatabaseObject databaseObject in manager.GetObjects(item, includeSystemObjects))
            {
                databaseObjects.Add(databaseObject);
            }
            item.DatabaseObjects = databaseObjects;
        }
    }
}
