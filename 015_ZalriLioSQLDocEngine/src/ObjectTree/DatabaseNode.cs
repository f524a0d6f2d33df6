/*
 * Builds the fixed layout of a database in the object tree. A DatabaseNode starts with empty type
 * lists: some directly beneath it, the rest nested in Programmability, Service Broker, Storage and
 * Security folders, with Functions, Types and Roles nested one level deeper. The Folder helper
 * creates each folder with its children in the order given. Once everything is added, SetParents
 * links the children to their parents, so code can walk from any list back up to the database.
 */
namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	/// <summary>
	/// DatabaseObjectNode of one database. It starts with the fixed skeleton of folders and
	/// object type lists that AddDatabaseObjectsbyType fills; the lists left empty are removed.
	/// </summary>
	internal class DatabaseNode : DatabaseObjectNode
	{
		/// <summary>
		/// Builds the skeleton: top-level type lists, then the Programmability, Service Broker,
		/// Storage and Security folders with their own lists and sub folders.
		/// </summary>
		public DatabaseNode(string name)
			: base(name, NodeTypes.Database)
		{
			// The node reports itself as the Database object type, alongside its Database node
			// type.
			m_ObjectType = SQLDocObjectType.Database;
			// Children are added in the order they appear beneath the database; Tables, Views and
			// Synonyms sit directly under it.
			m_Nodes.Add(new TypedListNode(SQLDocObjectType.Table));
			m_Nodes.Add(new TypedListNode(SQLDocObjectType.View));
			m_Nodes.Add(new TypedListNode(SQLDocObjectType.Synonym));
			m_Nodes.Add(Folder(SQLDocFolderType.Programmability, "Programmability",
				new TypedListNode(SQLDocObjectType.StoredProcedure),
				Folder(SQLDocFolderType.Functions, "Functions",
					new TypedListNode(SQLDocObjectType.Function_Table),
					new TypedListNode(SQLDocObjectType.Function_Scalar),
					new TypedListNode(SQLDocObjectType.Function_Aggregate),
					new TypedListNode(SQLDocObjectType.Function_Other)),
				new TypedListNode(SQLDocObjectType.DdlTrigger),
				new TypedListNode(SQLDocObjectType.Assembly),
				Folder(SQLDocFolderType.Types, "Types",
					new TypedListNode(SQLDocObjectType.UserDefinedDataType),
					new TypedListNode(SQLDocObjectType.UserDefinedTableType),
					new TypedListNode(SQLDocObjectType.UserDefinedType),
					new TypedListNode(SQLDocObjectType.XmlSchemaCollection)),
				new TypedListNode(SQLDocObjectType.Rule),
				new TypedListNode(SQLDocObjectType.Default),
				new TypedListNode(SQLDocObjectType.Sequence)));
			m_Nodes.Add(Folder(SQLDocFolderType.ServiceBroker, "Service Broker",
				new TypedListNode(SQLDocObjectType.MessageType),
				new TypedListNode(SQLDocObjectType.Contract),
				new TypedListNode(SQLDocObjectType.Queue),
				new TypedListNode(SQLDocObjectType.Service),
				new TypedListNode(SQLDocObjectType.Route),
				new TypedListNode(SQLDocObjectType.ServiceBinding),
				new TypedListNode(SQLDocObjectType.EventNotification)));
			m_Nodes.Add(Folder(SQLDocFolderType.Storage, "Storage",
				new TypedListNode(SQLDocObjectType.FullTextCatalog),
				new TypedListNode(SQLDocObjectType.FullTextStoplist),
				new TypedListNode(SQLDocObjectType.PartitionScheme),
				new TypedListNode(SQLDocObjectType.PartitionFunction),
				new TypedListNode(SQLDocObjectType.SearchPropertyList)));
			m_Nodes.Add(Folder(SQLDocFolderType.Security, "Security",
				new TypedListNode(SQLDocObjectType.User),
				Folder(SQLDocFolderType.Roles, "Roles",
					new TypedListNode(SQLDocObjectType.Role_Database),
					new TypedListNode(SQLDocObjectType.Role_App)),
				new TypedListNode(SQLDocObjectType.Schema),
				new TypedListNode(SQLDocObjectType.AsymmetricKey),
				new TypedListNode(SQLDocObjectType.Certificate),
				new TypedListNode(SQLDocObjectType.SymmetricKey)));
			// This must run after every child is added; InclusionOption.WithMoreGeneralOptions
			// follows Parent from a tree position up to the DatabaseNode.
			SetParents();
		}

		/// <summary>
		/// params lets folders be nested inline as children of other folders.
		/// </summary>
		private static FolderNode Folder(SQLDocFolderType folderType, string name, params DatabaseObjectNode[] children)
		{
			var folder = new FolderNode(folderType, name);
			folder.Nodes.AddRange(children);
			return folder;
		}
	}
}
