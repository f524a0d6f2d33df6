using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	/// <summary>
	/// DatabaseObjectNode grouping the system or the user databases of a server
	/// </summary>
	internal class DatabaseCollectionNode : DatabaseObjectNode
	{
		public DatabaseCollectionNode(DatabaseCollection collection)
			: base(collection == DatabaseCollection.System ? "System Databases" : "User Databases", NodeTypes.Databases)
		{
			Collection = collection;
		}

		/// <summary>
		/// Which databases this node holds
		/// </summary>
		public DatabaseCollection Collection { get; }

		/// <summary>
		/// A collection sits above its databases, so it has no database name
		/// </summary>
		public override string DatabaseName
		{
			get { return ""; }
		}
	}
}
