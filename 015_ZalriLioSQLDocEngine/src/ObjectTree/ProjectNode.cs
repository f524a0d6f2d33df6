using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.API;

namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	/// <summary>
	/// DatabaseObjectNode built around project treeview
	/// </summary>
	internal class ProjectNode : DatabaseObjectNode
	{
		/// <summary>
		/// Project
		/// </summary>
		public IProject Project { get; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="project"></param>
		public ProjectNode(IProject project)
			: base("Project", NodeTypes.Project)
		{
			Project = project;
		}

		/// <summary>
		/// Project has no database name,s
		/// </summary>
		public override string DatabaseName
		{
			// The project sits above any database, so it reports an empty name rather than
			// searching ancestors.
			get { return ""; }
		}

		/// <summary>
		/// Gets the first and only child of the project is the server node
		/// </summary>
		/// <returns></returns>
		internal override DatabaseObjectNode GetServerNode()
		{
			// Assumes the server node is child zero; throws when the project has no children.
			return this.Nodes[0];
		}
	}
}
