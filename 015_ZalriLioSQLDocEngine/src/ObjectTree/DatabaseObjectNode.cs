using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.DependencyViewer.Engine;
using ZalriLio.SQLDoc.Engine.Attributes;
using Database = ZalriLio.SQLCompare.Engine.Database;
using ZalriLio.SQLDoc.Engine.ContentRender;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.Shared.SQL;

namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	/// <summary>
	/// Tree of objects which reflects the database structure
	/// Used to generate the HTML documentation
	/// </summary>
	[DoNotObfuscateType]
	public abstract class DatabaseObjectNode : IComparable<DatabaseObjectNode>
	{
		/// <summary>
		/// Defines the type of a DatabaseObjectNode
		/// </summary>
		[DoNotObfuscateType]
		public enum NodeTypes
		{
			/// <summary>
			/// The root project node
			/// </summary>
			Project,
			/// <summary>
			/// The node containing the servers
			/// </summary>
			Servers,
			/// <summary>
			/// A SQL server
			/// </summary>
			Server,
			/// <summary>
			/// A node containing databases
			/// </summary>
			Databases,
			/// <summary>
			/// A database
			/// </summary>
			Database,
			/// <summary>
			/// A folder
			/// </summary>
			Folder,
			/// <summary>
			/// A node for a given object type
			/// </summary>
			ObjectType,
			/// <summary>
			/// An individual database object
			/// </summary>
			DatabaseObject
		}

		/// <summary>
		/// Original database this newly generated DatabaseObjectNode was based on
		/// </summary>
		public Database Database;
		/// <summary>
		/// Child nodes which link to this node
		/// </summary>
		protected List<DatabaseObjectNode> m_Nodes;
		/// <summary>
		/// DB Object Type
		/// </summary>
		protected SQLDocObjectType m_ObjectType;
		
		/// <summary>
		/// Set only through ObjectWrapper, which keeps m_SqlCompareObject in step with it.
		/// </summary>
		private IDatabaseObjectWrapper m_ObjectWrapper;
		/// <summary>
		/// List of related object types
		/// </summary>
		protected List<SQLDocObjectType> m_RelatedObjectTypes;
		/// <summary>
		/// The sql compare object from which this node is made. Set in any inherited classes where appropriate
		/// </summary>
		protected object m_SqlCompareObject;

		/// <summary>
		/// Constructor
		/// </summary>
		protected DatabaseObjectNode()
		{
		}

		/// <summary>
		/// Creates a DatabaseObjectNode of given name and type
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		/// <param name="isVisible"></param>
		protected DatabaseObjectNode(string name, NodeTypes type, bool isVisible)
		{
			Name = name;
			NodeType = type;
			IsVisible = isVisible;
			m_Nodes = new List<DatabaseObjectNode>();
			// DirectoryName starts as the display name; callers may override it, as CreateTree
			// does for databases with a custom directory.
			DirectoryName = name;
		}

		/// <summary>
		/// Creates a DatabaseObjectNode of given name and type
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		protected DatabaseObjectNode(string name, NodeTypes type)
			: this(name, type, true)
		{
		}

		/// <summary>
		/// Determines whether this node should have a page created for it when generating
		/// the HTML documentation.  Generally only folder nodes don't have a page - everything
		/// else does.
		/// </summary>
		public bool HasPage
		{
			// Folder nodes only group children, so no HTML page is generated for them.
			get { return NodeType != NodeTypes.Folder; }
		}


		/// <summary>
		/// Physical directory name. Cannot contain invalid chars.
		/// </summary>
		internal string DirectoryName { get; set; }

		/// <summary>
		/// Parent DatabaseObjectNode of this. Used to get path for HTML file
		/// </summary>
		internal DatabaseObjectNode Parent { get; set; }

		/// <summary>
		/// Whether node should appear in the HTML documentation
		/// </summary>
		public bool IsVisible { get; set; }

		/// <summary>
		/// Type of DatabaseObjectNode this is
		/// </summary>
		public NodeTypes NodeType { get; protected set; }

		/// <summary>
		/// The SQLDoc type of this object
		/// </summary>
		public virtual SQLDocObjectType ObjectType
		{
			get { return m_ObjectType; }
		}

		/// <summary>
		/// Name of DatabaseObjectNode. Used in tree view
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// Relative path to root of where HTML documentation is written. 
		/// For example, if the current object node is a table named 'Category' it might have the following directory structure
		/// - Category.html
		///		- Images
		///		- Standard    (Images/Standard/data.gif)
		/// This means the PathToRoot = "Standard/" because to add the image to the documentation you need to prepend 'Standard/' to the image path.
		/// </summary>
		internal string PathToRoot
		{
			get
			{
				// Relative path from this node's HTML file back to the documentation root.
				return Utilities.GetRelativePathBetweenFiles(FilePath, "");
			}
		}

		/// <summary>
		/// Path to where HTML documentation for object will be written
		/// </summary>
		internal string FilePath { get; set; }
		/// <summary>
		/// Filename of HTML documenation file
		/// </summary>
		internal string Filename { get; set; }
		/// <summary>
		/// Fully qualified path of DatabaseObjectNode. 
		/// For example @Server1/DatabaseA/Tables/CategoryTable/
		/// </summary>
		internal string FullyQualifiedPath
		{
			get
			{
				// The root gets an "@" prefix, so a chain Server1 > DatabaseA yields
				// "@Server1/DatabaseA".
				if (Parent == null)
				{
					return "@" + Name;
				}
				else
				{
					return Parent.FullyQualifiedPath + "/" + Name;
				}
			}
		}

		/// <summary>
		/// Child path for current DatabaseObjectNode
		/// </summary>
		public string ChildPath { get; set; }

		/// <summary>
		/// The server name of this DatabaseObjectNode. 
		/// </summary>
		internal string ServerName
		{
			// Throws NullReferenceException when no Server ancestor exists, unless a subclass
			// overrides GetServerNode.
			get { return GetServerNode().Name; }
		}

		/// <summary>
		/// The database name of this DatabaseObjectNode.
		/// </summary>
		public virtual string DatabaseName
		{
			// Throws NullReferenceException when there is no Database ancestor; Project and Server
			// nodes override this to return "".
			get { return GetDatabaseNode().Name; }
		}

		/// <summary>
		/// Child nodes of this DatabaseObjectNode
		/// </summary>
		public List<DatabaseObjectNode> Nodes
		{
			get { return m_Nodes; }
			internal set { m_Nodes = value; }
		}

		/// <summary>
		/// If the DatabaseObjectNode is a DatabaseObjectNode.DatabaseObject, the object itself.
		/// </summary>
		public DatabaseObject DatabaseObject { get; protected set; }

		/// <summary>
		/// Underlying SQL Compare object from which this node was built, as wrapper interface. Setting it also
		/// stores the wrapped SQL Compare object.
		/// </summary>
		public IDatabaseObjectWrapper ObjectWrapper
		{
			get
			{
				return m_ObjectWrapper;
			}

			set
			{
				m_ObjectWrapper = value;
				// A null wrapper clears the stored SQL Compare object as well, so the two fields
				// never disagree.
				m_SqlCompareObject = value == null ? null : value.Object.Wrapped;
			}
		}

		/// <summary>
		/// Underlying SQL Compare object from which this node was built.
		/// </summary>
		internal object SqlCompareObject
		{
			get { return m_SqlCompareObject; }
		}

		/// <summary>
		/// SQL script of this node
		/// </summary>
		internal string SqlScript { get; set; }
		/// <summary>
		/// Objects that this object uses
		/// </summary>
		internal SQLDocDependencyResult Uses { get; set; }

		/// <summary>
		/// Objects that use this object
		/// </summary>
		internal SQLDocDependencyResult UsedBy { get; set; }
		/// <summary>
		/// Whether node should be outside the exclude range
		/// </summary>
		internal bool IsIncluded { get; set; }

		/// <summary>
		/// Compares two DatabaseObjectNodes
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public virtual int CompareTo(DatabaseObjectNode other)
		{
			// Ordinal-culture string comparison by name; a null Name on either side throws.
			return Name.CompareTo(other.Name);
		}

		/// <summary>
		/// Creates a tree from the passed in nodes.  It does not generate the root node; this must be created seperately and the method called 
		/// for each root node (Server, Database etc).  The nodes are sorted into node type first and then by name, then their parents are set.
		/// </summary>
		/// <param name="databaseName"></param>
		/// <param name="fullList"></param>
		/// <returns>A DatabaseObjectNode with structure equal to the given list</returns>
		public static DatabaseObjectNode CreateTree(string databaseName, IList<DatabaseObject> fullList)
		{
			// The database node itself is the root here; callers add it to any larger tree.
			var dbNode = new DatabaseNode(databaseName);

			// Exact matches only, so objects whose type is merely related to a node's type are not
			// placed.
			dbNode.AddDatabaseObjectsbyType(fullList, true);

			// Parents must be set after all children are added, because path and ancestor lookups
			// walk Parent.
			dbNode.SetParents();

			return dbNode;
		}

		/// <summary>
		/// Creates a tree from the passed project
		/// </summary>
		/// <param name="server"></param>
		/// <param name="project"></param>
		/// <param name="items"></param>
		/// <returns>A DatabaseObjectNode with structure equal to the given  project, suitable for generating HTML docs</returns>
		public static DatabaseObjectNode CreateTree(string server, IProject project, IEnumerable<ProjectItem> items)
		{
			return CreateTree(server, project, items, false, false);
		}

        /// <summary>
        /// Lazily enumerates all child nodes of the specified type. Unless someone's added a new node type, performance is likely
        /// to be good as only a single level of nodes contains instances of each type, so we're not actually searching anywhere
        /// near the whole set of nodes.
        /// This method enumerates all of the nodes and sub-nodes of this which are equal to the supplied node type
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        public IEnumerable<DatabaseObjectNode> ListChildrenOfThisType(NodeTypes nodeType)
        {
            // Relies on NodeTypes being declared root-first: descent stops once this node's type
            // is at or past the target, so deeper levels are never searched.
            if (nodeType == this.NodeType) yield return this;
            if (this.NodeType < nodeType) // i.e. only if our node is further towards root than the specified one.
            {
                foreach (var child in this.Nodes)
                {
                    foreach (var target in child.ListChildrenOfThisType(nodeType))
                    {
                        yield return target;
                    }
                }
            }
        }

		/// <summary>
		/// Returns the name of the node
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Gets the short name used for the node's page
		/// </summary>
		/// <returns></returns>
		internal string GetShortName()
		{
			string shortName;
			DatabaseObject databaseObject = DatabaseObject;
			if (databaseObject != null)
			{
				shortName = databaseObject.ShortName;
			}
			else if (NodeType == NodeTypes.ObjectType)
			{
				// Object type list pages are named from the type's file prefix plus the shared
				// list suffix.
				shortName = SQLDocObjectTypeHelper.GetFileNamePrefix(ObjectType) + SQLDocObjectTypeHelper.ListFileSuffix;
			}
			else
			{
				// Every other page-bearing node uses "index" as its page name.
				shortName = "index";
			}
			return shortName;
		}

		/// <summary>
		/// Gets the database node this node belongs to
		/// </summary>
		/// <returns></returns>
		internal DatabaseObjectNode GetDatabaseNode()
		{
			return GetAncestorNodeOfThisType(NodeTypes.Database);
		}

		/// <summary>
		/// Gets the server node this node belongs to
		/// </summary>
		/// <returns></returns>
		internal virtual DatabaseObjectNode GetServerNode()
		{
			return GetAncestorNodeOfThisType(NodeTypes.Server);
		}

		/// <summary>
		/// Adds a related object type
		/// </summary>
		/// <param name="type"></param>
		internal void AddRelatedSubType(SQLDocObjectType type)
		{
			// Throws if m_RelatedObjectTypes was never created by a subclass.
			m_RelatedObjectTypes.Add(type);
		}

		/// <summary>
		/// Determines whether this node is directly or indirectly related to the given node type
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		internal bool IsRelatedTo(SQLDocObjectType type)
		{
			return IsRelatedTo(type, false);
		}

		/// <summary>
		/// Sets the parent of every child node recursively
		/// </summary>
		internal void SetParents()
		{
			// Nodes can be null when a subclass replaces the list, so guard before recursing.
			if (Nodes != null)
			{
				foreach (DatabaseObjectNode child in Nodes)
				{
					child.Parent = this;
					child.SetParents();
				}
			}
		}

		#region Private methods

		/// <summary>
		/// Creates a tree from the passed project
		/// </summary>
		private static DatabaseObjectNode CreateTree(string server, IProject project, IEnumerable<ProjectItem> projectItems, bool includedItemsOnly, bool includeAllItems)
		{
			var projectNode = new ProjectNode(project);

			var specifiedServerAlias = project.GetOptionValue(ProjectOption.ServerAlias);

			// A non-blank ServerAlias option replaces the real server name in the documentation.
			var serverNode = new ServerNode(string.IsNullOrWhiteSpace(specifiedServerAlias) ? server : specifiedServerAlias);
			projectNode.Nodes.Add(serverNode);

			var systemDatabases = new DatabaseCollectionNode(DatabaseCollection.System);
			var userDatabases = new DatabaseCollectionNode(DatabaseCollection.User);
			serverNode.Nodes.Add(systemDatabases);
			serverNode.Nodes.Add(userDatabases);

			var sortedProjectItems = new List<ProjectItem>(projectItems);
			// Sorting items first makes database order in the tree deterministic.
			sortedProjectItems.Sort();

			foreach (ProjectItem item in sortedProjectItems)
			{
				// Only the single server passed in is supported; any item from another server
				// aborts the whole build.
				if (item.ServerName != server)
				{
					throw new SQLDocEngineException("This version of SQL Doc does not support multiple servers");
				}

				DatabaseObjectNode dbNode = new DatabaseNode(item.DatabaseName);
				//If we've set a new directory name for this database, we need this later
				dbNode.DirectoryName = item.DirectoryName;

				IList<DatabaseObject> dbos = item.DatabaseObjects.GetContentsAsDatabaseObjectList();

				if (includedItemsOnly)
				{
					// Iterate a copy because excluded objects are removed from dbos during the
					// loop.
					var tempList = new List<DatabaseObject>(dbos);
					foreach (DatabaseObject currentDBObj in tempList)
					{
						if (project.IsExcluded(item.DataSource.ServerName, item.DataSource.DatabaseName, currentDBObj, SQLDocObjectType.None, null))
						{
							dbos.Remove(currentDBObj);
						}
					}
				}
				// includeAllItems allows objects to land in nodes that are only related to their
				// type, not just exact matches.
				dbNode.AddDatabaseObjectsbyType(dbos, !includeAllItems);

				// System databases and user databases are kept under separate collection nodes.
				if (UriHelper.IsSystemDatabase(dbNode.DatabaseName))
				{
					systemDatabases.Nodes.Add(dbNode);
				}
				else
				{
					userDatabases.Nodes.Add(dbNode);
				}
			}

			// Set parents once at the end so every node, including newly added databases, points
			// back to its parent.
			projectNode.SetParents();

			return projectNode;
		}

		/// <summary>
		/// Converts a DatabaseObject object into a DatabaseObjectNode.DatabaseObject
		/// </summary>
		/// <param name="dbo"></param>
		/// <returns></returns>
		private static DatabaseObjectNode ConvertFromDatabaseObject(DatabaseObject dbo)
		{
			return new ObjectNode(dbo);
		}

		/// <summary>
		/// Compares two object nodes. They are equal if they have the same name
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		private static int ComparisonNodes(DatabaseObjectNode x, DatabaseObjectNode y)
		{
			return x.Name.CompareTo(y.Name);
		}

		/// <summary>
		/// Gets a list of database objects of a given type from a list of mixed objects
		/// </summary>
		/// <param name="fullList"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private static List<DatabaseObject> GetListOfSpecificType(IEnumerable<DatabaseObject> fullList, SQLDocObjectType type)
		{
			var specificTypeList = new List<DatabaseObject>();
			foreach (DatabaseObject obj in fullList)
			{
				if (obj.ObjectType == type)
				{
					specificTypeList.Add(obj);
				}
			}

			return specificTypeList;
		}


		/// <summary>
		/// Sorts DatabaseObjects by type by creating a list of TypedListNode for each type found in the given list.
		/// The object node which represents that type is then added to the list
		/// </summary>
		/// <param name="fullListOfObjects"></param>
		/// <returns></returns>
		private static List<DatabaseObjectNode> SortObjectsByType(IEnumerable<DatabaseObject> fullListOfObjects)
		{
			var nodesByType = new List<DatabaseObjectNode>();

			// One typed list node is built per enum value, including types with no objects; empty
			// ones are discarded later by RemoveUnusedNodes.
			foreach (SQLDocObjectType sqlDocObjType in Enum.GetValues(typeof(SQLDocObjectType)))
			{
				try
				{
					var typeList = GetListOfSpecificType(fullListOfObjects, sqlDocObjType);

					DatabaseObjectNode typedNode = new TypedListNode(sqlDocObjType);

					typedNode.AddConvertedDatabaseObjects(typeList);

					nodesByType.Add(typedNode);
				}
				catch (InvalidCastException)
				{
				}
			}
			return nodesByType;
		}

        private DatabaseObjectNode GetAncestorNodeOfThisType(NodeTypes nodeType)
		{
			DatabaseObjectNode searchNode = this;

			// Starts with this node itself, so a node of the target type returns itself; null
			// means no such ancestor.
			while ((searchNode != null) && (searchNode.NodeType != nodeType))
			{
				searchNode = searchNode.Parent;
			}

			return searchNode;
		}

		/// <summary>
		/// Determines how this node is directly or indirectly related to the given node type
		/// </summary>
		/// <param name="type"></param>
		/// <param name="isRelatedToExactly"></param>
		/// <returns></returns>
		private bool IsRelatedTo(SQLDocObjectType type, bool isRelatedToExactly)
		{
			bool isRelated = (type == ObjectType);

			// Related types count only when an exact match is not required and the list exists.
			if (!isRelated && !isRelatedToExactly && m_RelatedObjectTypes != null)
			{
				isRelated = m_RelatedObjectTypes.Contains(type);
			}

			return isRelated;
		}

		/// <summary>
		/// Finds an object that matches the given ObjectType, null otherwise
		/// </summary>
		/// <param name="type"></param>
		/// <param name="exactMatchOnly"></param>
		/// <returns></returns>
		private DatabaseObjectNode FindanObjectType(SQLDocObjectType type, bool exactMatchOnly)
		{
			foreach (var child in Nodes)
			{
				switch (child.NodeType)
				{
					case NodeTypes.Folder:
						// Folders are searched depth-first; the first matching type node in child
						// order wins.
						var result = child.FindanObjectType(type, exactMatchOnly);
						if (result != null)
						{
							return result;
						}
						break;
					case NodeTypes.ObjectType:
						if (child.IsRelatedTo(type, exactMatchOnly))
						{
							return child;
						}
						break;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a list of objects to the child nodes
		/// </summary>
		/// <param name="databaseobjectList"></param>
		private void AddConvertedDatabaseObjects(IList<DatabaseObject> databaseobjectList)
		{
			if (m_Nodes == null)
			{
				m_Nodes = new List<DatabaseObjectNode>();
			}

			var tempNodeList = new List<DatabaseObjectNode>();

			foreach (DatabaseObject DBObj in databaseobjectList)
			{
				var databaseObjectNode = ConvertFromDatabaseObject(DBObj);
				tempNodeList.Add(databaseObjectNode);
			}

			m_Nodes.AddRange(tempNodeList);
			// Sorted by name with ComparisonNodes, not CompareTo, so ObjectNode's override is not
			// used here.
			m_Nodes.Sort(ComparisonNodes);
		}

		/// <summary>
		/// Adds a specified type of object to the child nodes
		/// </summary>
		/// <param name="fullList"></param>
		/// <param name="exactMatchesOnly"></param>
		private void AddDatabaseObjectsbyType(IList<DatabaseObject> fullList, bool exactMatchesOnly)
		{
			/*
				Gets the list of nodes of particular object type from the list.
				Then finds the known node types, if it exists then adds the object type under the appropriate node 
				Else ignore the object type as it's unknown
			*/
			foreach (DatabaseObjectNode typedNode in SortObjectsByType(fullList))
			{
				DatabaseObjectNode databaseDocNode = FindanObjectType(typedNode.ObjectType, exactMatchesOnly);

				// Objects with no matching type node are dropped silently.
				if (databaseDocNode != null)
				{
					// Sorted again with CompareTo, so ObjectNode ordering applies before the
					// objects are moved under the matching type node.
					typedNode.Nodes.Sort();
					databaseDocNode.Nodes.AddRange(typedNode.Nodes);
				}
			}

			// Runs after all objects are placed, so only folders and type nodes that ended up
			// empty are removed.
			RemoveUnusedNodes();
		}

		/// <summary>
		/// Folders should never be empty, if they are then they should be removed
		/// </summary>
		private void RemoveUnusedNodes()
		{
			if (Nodes == null || Nodes.Count == 0)
			{
				return;
			}

			//Store all the nodes to remove in a list, as we can't alter the collection
			//during iteration
			var nodesToRemove = new List<DatabaseObjectNode>();

			foreach (DatabaseObjectNode child in Nodes)
			{
				// Children are pruned first, so a folder that holds only empty folders becomes
				// empty and is removed too.
				child.RemoveUnusedNodes();

				//Remove any empty trees from top level, db & type nodes
				if (child.NodeType != NodeTypes.DatabaseObject)
				{
					if (child.Nodes == null || child.Nodes.Count == 0)
					{
						nodesToRemove.Add(child);
					}
				}
			}
			foreach (DatabaseObjectNode node in nodesToRemove)
			{
				Nodes.Remove(node);
			}
		}
		#endregion
	}
}
