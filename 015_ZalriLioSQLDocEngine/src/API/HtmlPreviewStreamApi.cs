/*
 * Serves the HTML preview of a documentation project: each request finds a node in the object
 * tree, builds a RenderContext around it, renders the node to an HTML string and wraps it in an
 * APIResponse. Resource files, error pages and progress pages are read from disk next to the
 * running assembly. Opening a database with expand set starts its registration in the background
 * and sends a redirect at once. A later request for the same database gets a progress page, and
 * its progress events are forwarded to the JavaScript callbacks. Writing a description stores it
 * through ExtendedPropertyHelper and then redirects to a page that shows the change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender;

namespace ZalriLio.SQLDoc.Engine.API
{
    internal class HtmlPreviewStreamApi : IEngineStreamApi
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger("HtmlPreviewStreamApi");
        private const string c_ProgressPageName = "progress.html";
        private const string c_ErrorPageName = "error.html";
        /// <summary>
        /// Resource path passed to every RenderContext this class builds.
        /// </summary>
        private const string c_PathToResources = "/resources";
        private const string c_OutputDir = null;

        /// <summary>
        /// Engine and project are shared by every request; PreviewRenderNode briefly changes the
        /// project's output style and dirty flag while rendering.
        /// </summary>
        private readonly IDocumentationEngine m_Engine;
        private readonly Project.IProject m_Project;

        public HtmlPreviewStreamApi(Project.IProject project, IDocumentationEngine engine)
        {
            m_Project = project;
            m_Engine = engine;
        }

        /// <summary>
        /// Builds the failure page from the error template, with the serialized exception, the
        /// error submission URI and the escaped message.
        /// </summary>
        public APIResponse GetError(Exception exception)
        {
            // An AggregateException holding exactly one inner exception, as a faulted task gives,
            // is unwrapped so the page shows the real error; with two or more it is reported as it
            // is.
            var aggregateException = exception as AggregateException;
            if (aggregateException != null && aggregateException.InnerExceptions.Count == 1)
                return GetError(exception.InnerException);

            var serializedException = ExceptionSerialization.Serialize(exception);
            // The error page is a template file next to the assembly; its placeholders are filled
            // by plain string replacement, so the message is escaped before it is inserted.
            return APIResponse.Failure(File.ReadAllText(GetProgressErrorFile(c_ErrorPageName).LocalPath, Encoding.UTF8)
                .Replace("{{reportUri}}", m_Engine.UriHelper.UriForErrorSubmission().ToString())
                .Replace("{{exceptionData}}", serializedException)
                .Replace("{{exceptionMessage}}", ToHtmlEscapedString(exception.Message ?? string.Empty)));
        }

        /// <summary>
        /// Renders the System or User collection under the single server node built for the
        /// project's default data source.
        /// </summary>
        public APIResponse GetDatabaseCollection(Project.DatabaseCollection databaseCollection)
        {
            var renderContext = CreateRenderContextForServer(m_Project.DefaultDataSource.ServerName);
            var projectNode = renderContext.RootNode;
            Aver.True(projectNode is ObjectTree.ProjectNode, "projectNode is ProjectNode");
            Aver.True(projectNode.Nodes.Count == 1, "projectNode has one ServerNode");
            // Child 0 of the server node is the System collection and child 1 the User collection,
            // as CreateTree adds them; the assertions after this line check that layout against the
            // requested collection.
            var collectionNode = projectNode.Nodes[0].Nodes[databaseCollection == Project.DatabaseCollection.System ? 0 : 1] as ObjectTree.DatabaseCollectionNode;
            Aver.True(collectionNode != null, "collectionNode is DatabaseCollectionNode");
            Aver.True(collectionNode.Collection == databaseCollection, "collectionNode.Collection == databaseCollection");
            return APIResponse.Success(PreviewRenderNode(renderContext, collectionNode));
        }

        /// <summary>
        /// Renders the whole project from a new ProjectNode; this context has no node lookup.
        /// </summary>
        public APIResponse GetProject()
        {
            var renderContext = CreateRenderContextForProject(m_Project);
            return APIResponse.Success(PreviewRenderNode(renderContext, renderContext.RootNode));
        }

        /// <summary>
        /// The option value is stored exactly as given and the response is always a success.
        /// </summary>
        public APIResponse SetProjectOption(Project.ProjectOption option, string newValue)
        {
            m_Project.SetOption(option, newValue);
            return APIResponse.Success("option set!");
        }

        public APIResponse SetGeneralOption(Uri option, string value)
        {
            // The literal text "null" becomes a null reference, so a string-only caller can clear
            // an option.
            if (value == "null") value = null;
            m_Project.SetOption(option, value);
            return APIResponse.Success("option set!");
        }

        /// <summary>
        /// With no default data source there is no server node to render, so NotFound is returned
        /// instead of a page.
        /// </summary>
        public APIResponse GetServer()
        {
            if(m_Project.DefaultDataSource != null)
            {
                var renderContext = CreateRenderContextForServer(m_Project.DefaultDataSource.ServerName);
                var projectNode = renderContext.RootNode;
                Aver.True(projectNode is ObjectTree.ProjectNode, "projectNode is ProjectNode");
                Aver.True(projectNode.Nodes.Count == 1, "projectNode has one ServerNode");
                var serverNode = projectNode.Nodes[0];
                return APIResponse.Success(PreviewRenderNode(renderContext, serverNode));
            }
            return APIResponse.NotFound("Server not set");
        }
        public APIResponse GetResource(string resourceName)
        {
            byte[] result;
            // Files under the Style1 folder take priority, so "a.css" is served from Style1\a.css
            // before a.css in the base folder; found bytes are returned as Base64.
            if (TryReadFile(Path.Combine("Style1", resourceName), out result) ||
                TryReadFile(resourceName, out result))
                return APIResponse.Resource(Convert.ToBase64String(result));

            s_Log.Error("Could not find resource " + resourceName);
            s_Log.Error("BaseDir: " + AppDomain.CurrentDomain.BaseDirectory);
            return APIResponse.NotFound("Could not find resource " + resourceName);
        }

        /// <summary>
        /// Has two modes: with expand set it starts registration and redirects; otherwise it shows
        /// a progress page while registration runs, or renders the database node, with or without a
        /// loaded Database.
        /// </summary>
        public APIResponse GetDatabase(DBONodeHelper dbon, string databaseName, bool expand, IJSCallbacks callbacks)
        {
            Database database = null;
            var projectItem = m_Engine.DatabaseManager.GetProjectItem(databaseName);
            var renderContext = CreateRenderContextForDatabase(dbon, databaseName);

            if (expand)
            {
                // Registration runs in the background; the continuation logs a failure and returns
                // false, and on success it resolves dependencies before returning true.
                var preregistrationTask = m_Engine.DatabaseManager.RegisterDatabase(projectItem.DatabaseName, new BasicCancellable())
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            s_Log.Error("Could not register database " + databaseName, t.Exception);
                            if (callbacks != null)
                                callbacks.UpdateStatusText("Database registration failed.");
                            return false;
                        }
                        if (callbacks != null)
                            callbacks.UpdateStatusText("Calculating \"Used By\" dependencies...");
                        // ensure all dependencies have run
                        m_Engine.DependencyViewerManager.ResolveDependencies(false);
                        return true;
                    });
                if (callbacks != null)
                {
                    // Fires only when registration and dependency resolution both finished without
                    // fault, telling the page it can load the database URI.
                    preregistrationTask.ContinueWith(t =>
                    {
                        if (!t.IsFaulted && !t.IsCanceled && t.Result)
                            callbacks.RegistrationCompleted(renderContext.UriHelper.UriForDatabase(null, databaseName));
                    });
                }

                // Returns without waiting for registration, so the redirected GET will usually
                // find the database still registering and get the progress page.
                return APIResponse.RedirectToGet(renderContext.UriHelper.UriForDatabase(null, databaseName).ToString());
            }

            Legacy.ProgressTasks.ICancellable task;
            // IsDatabaseRegistering also hands back the running task, if any, so its status events
            // can be forwarded.
            if (m_Engine.DatabaseManager.IsDatabaseRegistering(databaseName, out task))
            {
                if (callbacks != null)
                {
                    // Assigning Status replaces any earlier handler, so only the latest request's
                    // callbacks receive progress.
                    if(task != null)
                        task.Status = (_, args) => HandleStatusEventArgs(args, callbacks);
                }
                // The database name goes into the progress template escaped, the same way the
                // error message is.
                return APIResponse.Success(File.ReadAllText(GetProgressErrorFile(c_ProgressPageName).LocalPath, Encoding.UTF8).Replace("{{databaseName}}", ToHtmlEscapedString(databaseName)));
            }

            if (m_Engine.DatabaseManager.IsDatabaseRegistered(databaseName))
            {
                database = m_Engine.DatabaseManager.GetDatabase(databaseName);
            }

            // If the database is not registered, the node gets a null Database and renders without
            // loaded details.
            var node = dbon.FindDatabaseNodeFromRoot(databaseName);
            node.Database = database;
            return APIResponse.Success(PreviewRenderNode(renderContext, node));
        }

        /// <summary>
        /// Renders the type node (for example the node for one object type) found by searching from
        /// the helper's root.
        /// </summary>
        public APIResponse GetTopLevelCollection(DBONodeHelper dbonHelper, string databaseName, SQLDocObjectType collectionType)
        {
            var renderContext = CreateRenderContextForDatabase(dbonHelper, databaseName);
            var node = dbonHelper.FindTypeNodeFromRoot(collectionType, databaseName);
            return APIResponse.Success(PreviewRenderNode(renderContext, node));
        }

        /// <summary>
        /// Same as GetTopLevelCollection but locates a folder node by folder type.
        /// </summary>
        public APIResponse GetFolder(DBONodeHelper dbonHelper, string databaseName, SQLDocFolderType folderType)
        {
            var renderContext = CreateRenderContextForDatabase(dbonHelper, databaseName);
            var node = dbonHelper.FindFolderNodeFromRoot(folderType, databaseName);
            return APIResponse.Success(PreviewRenderNode(renderContext, node));
        }

        /// <summary>
        /// The context is built for the database that contains the given node.
        /// </summary>
        public APIResponse GetDatabaseObject(DBONodeHelper dbonHelper, ObjectTree.DatabaseObjectNode node)
        {
            var renderContext = CreateRenderContextForDatabase(dbonHelper, node.GetDatabaseNode().DatabaseName);
            return APIResponse.Success(PreviewRenderNode(renderContext, node));
        }

        public APIResponse GetDescription(DBONodeHelper dbonHelper, ObjectTree.DatabaseObjectNode dbo)
        {
            var renderContext = CreateRenderContextForDatabase(dbonHelper, dbo.GetDatabaseNode().DatabaseName);
            return APIResponse.Success("TODO");
        }

        /// <summary>
        /// Builds a Description from the extended property info of the object on the default
        /// server, then writes it through SetDescriptionInner.
        /// </summary>
        public APIResponse SetDescription(DBONodeHelper dbonHelper, ObjectTree.DatabaseObjectNode dbo, string newValue, Uri redirectUri = null)
        {
            var exPropInfo = Descriptions.ExtendedPropertyHelper.GetExtendedPropertyInfo(m_Project.DefaultDataSource.ServerName, dbo);
            var fakeDescription = new Descriptions.Description(null, exPropInfo, dbo, null);
            return SetDescriptionInner(dbonHelper, dbo, newValue, redirectUri, fakeDescription);
        }

        public APIResponse GetDescription(DBONodeHelper dbonHelper, ObjectTree.DatabaseObjectNode dbo, SQLDocObjectType subobjectType, string subObjectName)
        {
            var renderContext = CreateRenderContextForDatabase(dbonHelper, dbo.GetDatabaseNode().DatabaseName);
            return APIResponse.Success("TODO");
        }

        /// <summary>
        /// Same as the other overload, but the extended property is found for the named sub-object
        /// of the given type.
        /// </summary>
        public APIResponse SetDescription(DBONodeHelper dbonHelper, ObjectTree.DatabaseObjectNode dbo, SQLDocObjectType subobjectType, string subObjectName, string newValue, Uri redirectUri = null)
        {
            var exPropInfo = Descriptions.ExtendedPropertyHelper.GetExtendedPropertyInfo(m_Project.DefaultDataSource.ServerName, dbo, subobjectType, subObjectName);
            var fakeDescription = new Descriptions.Description(null, exPropInfo, dbo, null);
            return SetDescriptionInner(dbonHelper, dbo, newValue, redirectUri, fakeDescription);
        }

        private static string ToHtmlEscapedString(string input)
        {
            var result = new StringBuilder();
            foreach (var c in input)
            {
                // Every character, letters included, becomes a decimal numeric reference such as
                // "&#65;" for "A", so no character can be read as markup. Empty input yields an
                // empty string.
                result.Append("&#" + ((int) c) + ";");
            }
            return result.ToString();
        }
        #region Render related
        /// <summary>
        /// Renders a content node into memory and reads it back as a string; StreamWriter and
        /// StreamReader both default to UTF-8, so text round-trips unchanged.
        /// </summary>
        static string ProduceToString(ContentRender.Producer.HTML.ProduceHTML produceHTML, ContentRender.Model.Content contentNode)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var outputStream = new StreamWriter(memoryStream))
                {
                    produceHTML.Produce(contentNode, outputStream);
                    // Without Flush, text still buffered in the writer would not reach the memory
                    // stream before it is rewound and read.
                    outputStream.Flush();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    return new StreamReader(memoryStream).ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Template pages sit under Style1\Style\PreviewStyle beside the executing assembly; the
        /// path becomes a file URI, and callers read it back through LocalPath.
        /// </summary>
        private Uri GetProgressErrorFile(string fileName)
        {
            return new Uri(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Style1", "Style", "PreviewStyle", fileName));
        }
        #endregion

        /// <summary>
        /// Reuses the helper's existing tree root and node lookup, so nodes found through the same
        /// helper are resolved in this context.
        /// </summary>
        private RenderContext CreateRenderContextForDatabase(DBONodeHelper dbonHelper, string dbName)
        {
            UriHelper uriHelper = m_Engine.UriHelper;
            System.Collections.Generic.Dictionary<object, ObjectTree.DatabaseObjectNode> nodeLookup = dbonHelper.NodeLookup;
            ObjectTree.DatabaseObjectNode rootNode = dbonHelper.DatabaseObjectNodeRoot;
            return new RenderContext(true, c_PathToResources, m_Project, true, rootNode, nodeLookup, uriHelper);
        }

        /// <summary>
        /// Builds a new DBONodeHelper for the server each time, so the tree is recreated from the
        /// project on every call.
        /// </summary>
        private RenderContext CreateRenderContextForServer(string serverName)
        {
            UriHelper uriHelper = m_Engine.UriHelper;
            var dbonHelper = new DBONodeHelper(serverName, m_Project);
            return new RenderContext(true, c_PathToResources, m_Project, true, dbonHelper.DatabaseObjectNodeRoot, dbonHelper.NodeLookup, uriHelper);
        }

        private RenderContext CreateRenderContextForProject(Project.IProject project)
        {
            UriHelper uriHelper = m_Engine.UriHelper;
            ObjectTree.DatabaseObjectNode projectNode = new ObjectTree.ProjectNode(project);
            return new RenderContext(true, c_PathToResources, project, true, projectNode, null, uriHelper);
        }

        /// <summary>
        /// Resolves the name against the application base folder and reads it only if the full path
        /// stays inside that folder and the file exists; "..\x.css" resolves outside and returns
        /// false.
        /// </summary>
        private bool TryReadFile(string resourceName, out byte[] result)
        {
            var baseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // The trailing separator makes the prefix test match on a folder boundary, so a base
            // of C:\app\ does not accept C:\app2\x.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            var fileName = Path.GetFullPath(Path.Combine(baseDir, resourceName));
            if (fileName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) && File.Exists(fileName))
            {
                result = File.ReadAllBytes(fileName);
                return true;
            }
            result = null;
            return false;
        }

        /// <summary>
        /// A percentage of -1 means no progress value and a null message means no text; each is
        /// passed on only when present.
        /// </summary>
        private void HandleStatusEventArgs(Legacy.ProgressTasks.StatusEventArgs args, IJSCallbacks callbacks)
        {
            if (args.Percentage != -1)
            {
                callbacks.UpdatePercentage(args.Percentage);
            }
            if (args.Message != null)
            {
                callbacks.UpdateStatusText(args.Message);
            }
        }

        private string PreviewRenderNode(RenderContext renderContext, ObjectTree.DatabaseObjectNode node)
        {
            // Only nodes that wrap a database object get dependency data: foreign keys are looked
            // up from the wrappers, and the node is decorated with them before rendering.
            if (node.ObjectWrapper != null)
            {
                var projectItem = m_Engine.DatabaseManager.GetProjectItem(node.DatabaseName);

                var foreignKeyLookup = new Dictionary<ForeignKey, Table>();
                IList<DependencyViewer.Engine.IDatabaseObjectWrapper> wrappers = m_Engine.DependencyViewerManager.GetIDatabaseObjectWrappers(projectItem, false);
                DocumentationEngine.PopulateForeignKeyLookup(foreignKeyLookup, wrappers);
                DocumentationEngine.DecorateNodesWithDependencies(m_Project, projectItem, foreignKeyLookup,
                                                                  new[] {node}, renderContext.IsPreview);
            }
            // Rendering needs the FramedHTML style; the previous style and dirty flag are put back
            // in finally, so a preview never leaves the project changed or marked modified, even
            // when rendering throws.
            var wasDirty = m_Project.Dirty;
            var savedOutputStyle = m_Project.OutputStyle;
            try
            {
                m_Project.OutputStyle = Project.OutputStyle.FramedHTML;
                var contentNode = ContentRender.Model.Content.New(new ContentRender.Model.TaggedNode(node));
                return ProduceToString(new ContentRender.Producer.HTML.ProduceHTML(renderContext), contentNode);
            }
            finally
            {
                m_Project.OutputStyle = savedOutputStyle;
                m_Project.Dirty = wasDirty;
            }
        }

        /// <summary>
        /// Writes the new description first, then redirects either to the caller's URI or, when
        /// none is given, to the object's own page so it is reloaded with the new value.
        /// </summary>
        private APIResponse SetDescriptionInner(DBONodeHelper dbonHelper, ObjectTree.DatabaseObjectNode dbo, string newValue, Uri redirectUri, Descriptions.Description fakeDescription)
        {
            Descriptions.ExtendedPropertyHelper.SetDescription(m_Project, fakeDescription, newValue);
            var renderContext = CreateRenderContextForDatabase(dbonHelper, dbo.GetDatabaseNode().DatabaseName);

            redirectUri = redirectUri ?? renderContext.UriHelper.UriForObject(dbo);
            return APIResponse.RedirectToGet(redirectUri.AbsoluteUri);
        }
    }
}
