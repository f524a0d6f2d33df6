/*
 * Builds a tree of database object nodes for one server and a set of project items, then searches,
 * marks and prunes that tree, and packages the result for rendering. DecorateWithObjectWrappers
 * attaches wrappers to matching object nodes and marks them included. PruneExcludedNodes then
 * keeps only included nodes and their ancestors. InitMaps indexes only nodes that already carry a
 * wrapper, so it reflects decoration only when called after it. RenderContext carries the root,
 * the lookup, paths, the project and one fixed timestamp to rendering code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using ZalriLio.DependencyViewer.Engine;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine
{
	/// <summary>
	/// Owns the node tree built at construction. NodeLookup stays null until InitMaps is called.
	/// </summary>
	public sealed class DBONodeHelper
	{
		private static readonly ILog s_Log = LogManager.GetLogger("DBONodeHelper");

		private readonly IList<ProjectItem> m_ProjectItems;

	    /// <summary>
	    /// Builds the tree from the project's currently selected items.
	    /// </summary>
	    internal DBONodeHelper(string server, IProject project) : this(server, project, project.SelectedProjectItems)
		{}

		/// <summary>
		/// Wraps the single item in a one-element array so both public paths share the private
		/// constructor.
		/// </summary>
		internal DBONodeHelper(string server, IProject project, ProjectItem item) : this(server, project, new[] { item })
		{}

        private DBONodeHelper(string server, IProject project, IList<ProjectItem> items)
		{
			m_ProjectItems = items;
		    // The tree is built once here; later searches and pruning all work on this same root.
		    DatabaseObjectNodeRoot = DatabaseObjectNode.CreateTree(server, project, m_ProjectItems);
		}

        internal DatabaseObjectNode DatabaseObjectNodeRoot { get; private set; }

        public Dictionary<object, DatabaseObjectNode> NodeLookup { get; private set; }

        /// <summary>
        /// Treats two nodes as equal when ObjectType and Name match. Hashing by Name alone stays
        /// consistent with that, because equal nodes always have equal names.
        /// </summary>
        internal class DatabaseObjectNodeComparer : IEqualityComparer<DatabaseObjectNode>
        {
            public bool Equals(DatabaseObjectNode x, DatabaseObjectNode y)
            {
                return (x.ObjectType == y.ObjectType && x.Name == y.Name);
            }

            public int GetHashCode(DatabaseObjectNode obj)
            {
                return obj.Name.GetHashCode();
            }
        }

        /// <summary>
        /// Rebuilds the map from each wrapped database object to its node, walking the whole tree
        /// in pre-order. Nodes without a wrapper are skipped.
        /// </summary>
        public void InitMaps()
        {
            NodeLookup = new Dictionary<object, DatabaseObjectNode>();

            foreach (var dbon in GetAllNodes())
            {
                var idow = dbon.ObjectWrapper;
                if( idow != null )
                {
                    var wrapped = idow.Object.Wrapped;
                    // Dictionary.Add throws if two nodes wrap the same object, so a wrapped object
                    // may appear at most once in the tree.
                    NodeLookup.Add(wrapped, dbon);
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order search: it tests the node itself, then each child subtree in
        /// order. Select is lazy and FirstOrDefault stops at the first non-null result, so later
        /// siblings are not searched once a match is found. A null root yields null.
        /// </summary>
        private static DatabaseObjectNode FindDatabaseObjectNode(DatabaseObjectNode root, Predicate<DatabaseObjectNode> predicate, bool includeRoot = true)
        {
            if (root == null) return null;

            return predicate(root) 
                ? root 
                : root.Nodes.Select(subNode => FindDatabaseObjectNode(subNode, predicate))
                    .FirstOrDefault(result => result != null);
        }

        private DatabaseObjectNode FindDatabaseObjectNode(DatabaseObject dbo, DatabaseObjectNode thisNode)
        {
            // Matches an object node by type and by the object's display name, not by reference.
            return FindDatabaseObjectNode(thisNode, node => node.NodeType == DatabaseObjectNode.NodeTypes.DatabaseObject && node.ObjectType == dbo.ObjectType && node.Name == dbo.DisplayName);
        }

        private DatabaseObjectNode FindDatabaseObjectNode(SQLDocObjectType ot, DatabaseObjectNode thisNode)
        {
            return FindDatabaseObjectNode(thisNode, node => node.NodeType == DatabaseObjectNode.NodeTypes.ObjectType && node.IsRelatedTo(ot));
        }

        private DatabaseObjectNode FindDatabaseObjectNode(SQLDocFolderType folderType, DatabaseObjectNode thisNode)
        {
            return FindDatabaseObjectNode(thisNode, node => (node is FolderNode && ((FolderNode)node).FolderType == folderType));
        }

        private DatabaseObjectNode FindDatabaseObjectNode(string name,  DatabaseObjectNode thisNode, bool includeThisNode = true)
        {
            return FindDatabaseObjectNode(thisNode, node => node.Name == name, includeThisNode);
        }

        internal DatabaseObjectNode FindDatabaseObjectNodeFromRoot(string serverName, string databaseName, DatabaseObject dbo)
        {
            var dbon = FindDatabaseNodeFromRoot(databaseName);
            // With no dbo the database node itself is returned. If the database is not found, the
            // follow-up search starts at null and also returns null.
            return dbo != null ? FindDatabaseObjectNode(dbo, dbon) : dbon;
        }

        internal DatabaseNode FindDatabaseNodeFromRoot(string name)
        {
            // Only DatabaseNode instances match, so a non-database node with the same name is
            // passed over.
            return FindDatabaseObjectNode(DatabaseObjectNodeRoot, n => n is DatabaseNode && n.Name == name, false) as DatabaseNode;
        }

        internal DatabaseObjectNode FindTypeNodeFromRoot(SQLDocObjectType objectType, string databaseName)
        {
            // Takes the first node in pre-order whose Name equals databaseName, whatever its kind,
            // and then searches only beneath it.
            var dbon = FindDatabaseObjectNode(databaseName, DatabaseObjectNodeRoot);
            if (dbon == null) throw new SQLDocEngineException("Couldn't find DBON for DatabaseName passed in to GetDatabaseObjectNode for ObjectType");

            return FindDatabaseObjectNode(objectType, dbon);
        }

        internal DatabaseObjectNode FindFolderNodeFromRoot(SQLDocFolderType folderType, string databaseName)
        {
            var dbon = FindDatabaseObjectNode(databaseName, DatabaseObjectNodeRoot);
            if (dbon == null) throw new SQLDocEngineException("Couldn't find DBON for DatabaseName passed in to GetDatabaseObjectNode for ObjectType");

            return FindDatabaseObjectNode(folderType, dbon);
        }

        private void IncludeParentsOfIncludedNodes()
        {
            IncludeParentsOfIncludedNodes(DatabaseObjectNodeRoot);
        }

        /// <summary>
        /// Post-order walk: a node becomes included if any descendant is included, and it returns
        /// its final flag to its parent. The compound |= evaluates its right side every time, so
        /// every subtree is visited even when the node is already included.
        /// </summary>
        private static bool IncludeParentsOfIncludedNodes(DatabaseObjectNode node)
        {
            foreach (var subNode in node.Nodes)
            {
                node.IsIncluded |= (IncludeParentsOfIncludedNodes(subNode));
            }
            return node.IsIncluded;
        }

        /// <summary>
        /// Ancestors are marked included first, so that pruning cannot cut off an included node by
        /// dropping its parent.
        /// </summary>
        public void PruneExcludedNodes()
        {
            (this).IncludeParentsOfIncludedNodes();
            PruneExcludedNodes(DatabaseObjectNodeRoot);
        }

        /// <summary>
        /// Builds a new child list rather than removing entries from the list being enumerated. It
        /// recurses only into the kept children, then swaps the list in. The node passed in is
        /// never removed itself.
        /// </summary>
        private static void PruneExcludedNodes(DatabaseObjectNode node)
        {
            var prunedNodes = new List<DatabaseObjectNode>();
            foreach (var sub in node.Nodes)
            {
                if (sub.IsIncluded)
                {
                    prunedNodes.Add(sub);
                }
                else
                {
                    s_Log.Debug(string.Format("Excluding node: {0}", sub.Name));
                }
            }

            foreach (var sub in prunedNodes)
            {
                PruneExcludedNodes(sub);
            }

            node.Nodes = prunedNodes;
        }

        public void DecorateWithObjectWrappers(DatabaseObjectNode database, IList<IDatabaseObjectWrapper> idows)
        {
            // The comparer keys this map by ObjectType and Name. A later wrapper with the same
            // pair overwrites an earlier one.
            var ldowToIdow = new Dictionary<DatabaseObjectNode, IDatabaseObjectWrapper>(new DatabaseObjectNodeComparer());
            foreach (var idow in idows)
            {
                if (RenderMasterWrapper.IsValidDocObjToDocument(idow))
                {
                    // Builds a throwaway ObjectNode only to act as a lookup key; it is never added
                    // to the tree.
                    DatabaseObjectNode dbon = new ObjectNode(new DatabaseObject(idow, false), idow.Object.Wrapped);
                    ldowToIdow[dbon] = idow;
                }
            }

            foreach (var dbon in GetAllNodes(database))
            {
                IDatabaseObjectWrapper idow;
                // Only ObjectNode instances within the given database subtree can receive a
                // wrapper. Matching nodes are marked included, which is what later pruning keeps.
                if (dbon is ObjectNode && ldowToIdow.TryGetValue(dbon, out idow))
                {
                    dbon.ObjectWrapper = idow;
                    dbon.IsIncluded = true;
                }
            }
        }

        public IEnumerable<DatabaseObjectNode> GetObjectNodesBeingDocumented()
        {
            // Passing null searches from the root, and only object-level nodes that are still
            // included are returned.
            return GetIncludedNodes(null).Where(node => node.NodeType == DatabaseObjectNode.NodeTypes.DatabaseObject);
        }

        private IEnumerable<DatabaseObjectNode> GetIncludedNodes(DatabaseObjectNode node = null)
        {
            return GetAllNodes(node ?? DatabaseObjectNodeRoot).Where(n => n.IsIncluded);
        }

        public IEnumerable<DatabaseObjectNode> GetAllNodes()
        {
            return GetAllNodes(DatabaseObjectNodeRoot);
        }

        /// <summary>
        /// Collects eagerly into a list in pre-order, with the start node first, so callers get a
        /// snapshot that later changes to Nodes do not affect.
        /// </summary>
        private static IEnumerable<DatabaseObjectNode> GetAllNodes(DatabaseObjectNode node)
        {
            IList<DatabaseObjectNode> documented = new List<DatabaseObjectNode>();
            GetAllNodes(node, documented);
            return documented;
        }

        private static void GetAllNodes(DatabaseObjectNode node, ICollection<DatabaseObjectNode> documented)
        {
            documented.Add(node);

            foreach (var sub in node.Nodes)
            {
                GetAllNodes(sub, documented);
            }
        }
    }


    /// <summary>
    /// Immutable bundle of settings handed to renderers.
    /// </summary>
    public class RenderContext
    {
        public readonly bool IsMultiDatabase;
        public readonly bool IsPreview;
        public readonly DatabaseObjectNode RootNode;
        public readonly Dictionary<object, DatabaseObjectNode> NodeLookup;
        public readonly string PathToGenerateDocumentation;
        public readonly string PathToResources;
        private readonly string m_DateFormat;
        public readonly DateTime Now;
        public readonly IProject Project;
        public readonly UriHelper UriHelper;


        public RenderContext(bool isPreview, string pathToResources, IProject project, bool isMultiDatabase, DatabaseObjectNode rootNode, Dictionary<object, DatabaseObjectNode> nodeLookup, UriHelper uriHelper, string pathToGenerateDocumentation)
            : this(isPreview, pathToResources, project, isMultiDatabase, rootNode, nodeLookup, uriHelper, DateTime.Now)
        {
            PathToGenerateDocumentation = pathToGenerateDocumentation;
        }

        public RenderContext(bool isPreview, string pathToResources, IProject project, bool isMultiDatabase, DatabaseObjectNode rootNode, Dictionary<object, DatabaseObjectNode> nodeLookup, UriHelper uriHelper)
            : this(isPreview, pathToResources, project, isMultiDatabase, rootNode, nodeLookup, uriHelper, DateTime.Now)
        {}

        private RenderContext(bool isPreview, string pathToResources, IProject project, bool isMultiDatabase, DatabaseObjectNode rootNode, Dictionary<object, DatabaseObjectNode> nodeLookup, UriHelper uriHelper, DateTime now)
        {
            IsPreview = isPreview;
            PathToResources = pathToResources;
            PathToGenerateDocumentation = project.PathToGenerateDocumentation;
            Project = project;
            IsMultiDatabase = isMultiDatabase;
            RootNode = rootNode;
            NodeLookup = nodeLookup;
            UriHelper = uriHelper;
            Now = now;
            // The footer date format is read from the project once, at construction.
            m_DateFormat = Project.Options.GetOptionValue(ProjectOption.FooterDateFormat);
        }

        public string GetDate()
        {
            return Now.ToString(m_DateFormat);
        }
    }
}
