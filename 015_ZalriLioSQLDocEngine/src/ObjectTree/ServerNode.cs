using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.API;

namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	/// <summary>
	/// DatabaseObjectNode created around SQL Server
	/// </summary>
	internal class ServerNode : DatabaseObjectNode
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name"></param>
		public ServerNode(string name)
			: base(name, NodeTypes.Server)
		{
		}
		/// <summary>
		/// A server has no database names, return ""
		/// </summary>
		public override string DatabaseName
		{
			// Avoids the ancestor search, which would find no Database node above a server.
			get { return ""; }
		}
	}
}
