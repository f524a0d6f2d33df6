using ZalriLio.SQLDoc.Engine.API;

namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	/// <summary>
	/// Custom folder node that contains particular types of objects
	/// </summary>
	public class FolderNode : DatabaseObjectNode
	{
		/// <summary>
		/// Creates a given folder type with the given name
		/// </summary>
		/// <param name="folderType"></param>
		/// <param name="name"></param>
		public FolderNode(SQLDocFolderType folderType, string name) : base(name, NodeTypes.Folder)
		{
			// Folder nodes always have a page-less NodeType of Folder; FolderType distinguishes
			// their kinds.
			FolderType = folderType;
		}

		/// <summary>
		/// The type of folder this is
		/// </summary>
		public SQLDocFolderType FolderType { get; }
	}
}
