/*
 * Emits the navigation tree as a JavaScript array named zNodes inside a header script, then an
 * empty div with class "ztree" for client-side code to fill. DrawTree walks from
 * RenderContext.RootNode depth-first, giving each node the next value of a shared counter plus its
 * parent's id. There are two modes. A selected-node instance opens the selected node and its
 * ancestors, and prefixes icon paths with "../" once per depth level. A frame-ID instance opens
 * only the Project, Server and Databases levels and adds no prefix. Only GetContentRaw renders;
 * GetContent and GetFooter throw.
 */
using System;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Tags = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Tags;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal sealed class ExtractTreeView : ExtractBase
    {
        /// <summary>
        /// The counter is never reset, so the root gets 0 and gives 0 as its own parent id. A
        /// second Extract call continues numbering from where the first stopped.
        /// </summary>
        private int m_IdCounter;

        private readonly HTMLContentBuilder m_HTMLContentBuilder = new HTMLContentBuilder();
        private readonly int m_Depth;
        private readonly string m_FrameId;
        private readonly DatabaseObjectNode m_SelectedNode;

        public ExtractTreeView(RenderContext render, DatabaseObjectNode selectedNode)
            : base(render)
        {
            m_FrameId = null;
            m_SelectedNode = selectedNode;
            // Only this constructor sets m_Depth, so frame mode keeps 0. GetDepth dereferences
            // m_SelectedNode, so selectedNode must be non-null here.
            m_Depth = GetDepth();
        }

        public ExtractTreeView(RenderContext render, string targetFrameID)
            : base(render)
        {
            m_FrameId = targetFrameID;
            m_SelectedNode = null;
        }

        public DatabaseObjectNode SelectedNode
        {
            // In frame mode this falls back to the root, so file paths are built from the root's
            // PathToRoot.
            get { return m_SelectedNode ?? RenderContext.RootNode; }
        }

        public string DatabaseName
        {
            get { return SelectedNode.DatabaseName; }
        }

        public Element ElementTag(Element elt, params string[] attrs)
        {
            return m_HTMLContentBuilder.ElementTag(elt, attrs);
        }

        public void Begin(Element elt)
        {
            base.Begin(elt);
        }

        public void Begin(Element elt, params string[] attrs)
        {
            base.Begin(ElementTag(elt, attrs));
        }

		public bool ExtractHeader()
		{
			Begin(Tags.HTMLHeader);

			// Script to build tree (zNodes is a global added to the JS document
			Begin(Elements.SCRIPT, "type", "text/javascript", "language", "javascript");

			AddRaw("var zNodes = [");

			DrawTree(RenderContext.RootNode, 0);

			AddRaw("];");
			End();

			End();
			return true;
		}

		public bool Extract()
		{
			ExtractHeader();

			Begin(Elements.DIV, "class", "ztree", "id", "newTree");
			End();

			return true;
		}

		public override Model.Content GetContent()
		{
			throw new NotSupportedException();
		}

		public override Model.Content GetFooter()
        {
            throw new NotSupportedException();
        }

		public override Model.Content GetContentRaw()
		{
			Extract();
			return ToContent();
		}

		private string PathCombine(string part1, string part2)
		{
			// The backslashes that Path.Combine inserts on Windows become forward slashes for
			// URLs. For example, ".." and "a.html" give "../a.html".
			return System.IO.Path.Combine(part1, part2).Replace('\\', '/');
		}

		private void AddTreeItem(int id, int parentId, string name, bool open, string icon, string file, string folderPath = "")
		{
			// Encoding keeps quotes or backslashes in names from breaking the single-quoted
			// JavaScript literals.
			string encodedName = System.Web.HttpUtility.JavaScriptStringEncode(name);
			string encodedFile = System.Web.HttpUtility.JavaScriptStringEncode(file);

			// The file key is left out when there is no page. In the icon path, the folder prefix
			// {5} comes before "Images/" and the icon {4}. For example, "../../" and "Server.png"
			// give "../../Images/Server.png".
			string format = !String.IsNullOrEmpty(file)
							  ? " id: {0}, pId: {1}, name: '{2}', open: {3}, icon:'{5}Images/{4}', file:'{6}'"
							  : " id: {0}, pId: {1}, name: '{2}', open: {3}, icon:'{5}Images/{4}' ";

			// The flag is lowercased to match JavaScript true/false. Each item ends with a comma
			// inside the array.
			AddRaw("{" + String.Format(format, id, parentId, encodedName, open.ToString().ToLower(), icon, folderPath, encodedFile) + "},");
		}

		private void DrawTree(DatabaseObjectNode node, int parentId)
		{
			// Post-increment gives ids in pre-order, so a parent's id is always smaller than its
			// children's.
			var id = m_IdCounter++;
			string nodeInBaseFolder = null;
			if (node.HasPage)
			{
				nodeInBaseFolder = PathCombine(SelectedNode.PathToRoot, node.FilePath);
			}
			string iconName;
			switch (node.NodeType)
			{
				case DatabaseObjectNode.NodeTypes.Server:
				case DatabaseObjectNode.NodeTypes.Database:
					iconName = node.NodeType + ".png";
					break;
				case DatabaseObjectNode.NodeTypes.Databases:
				case DatabaseObjectNode.NodeTypes.Folder:
				case DatabaseObjectNode.NodeTypes.ObjectType:
					iconName = "folder.png";
					break;
				case DatabaseObjectNode.NodeTypes.DatabaseObject:
					iconName = node.ObjectType + ".png";
					break;
				case DatabaseObjectNode.NodeTypes.Project:
					iconName = "HomePage.png";
					break;
				default:
					iconName = "red.png";
					break;
			}
			bool open;
			string pathToBaseFolder = string.Empty;
			if (m_FrameId == null)
			{
				//In full rendered pages
				open = (node == m_SelectedNode) || IsParentOf(node, m_SelectedNode);
				// One "../" is added per depth level. For example, m_Depth 2 gives "../../".
				if (m_Depth > 0)
					for (int i = 0; i < m_Depth; i++)
						pathToBaseFolder += "../";
			}
			else
			{
				open = node.NodeType == DatabaseObjectNode.NodeTypes.Server ||
					   node.NodeType == DatabaseObjectNode.NodeTypes.Project ||
					   node.NodeType == DatabaseObjectNode.NodeTypes.Databases;
			}
			// The project node shows the project's name instead of its node name.
			string label = node.NodeType == DatabaseObjectNode.NodeTypes.Project ? RenderContext.Project.Name : node.Name;
			AddTreeItem(id, parentId, label, open, iconName, nodeInBaseFolder, pathToBaseFolder);
			if (node.Nodes.Count > 0)
			{
				foreach (var childNode in node.Nodes)
				{
					DrawTree(childNode, id);
				}
			}
		}

		/// <summary>
		/// Returns true when child's parent is assumedParent or any descendant of it. This is an
		/// ancestor test that may search the whole subtree below assumedParent.
		/// </summary>
		private bool IsParentOf(DatabaseObjectNode assumedParent, DatabaseObjectNode child)
		{
			if (child.Parent == assumedParent)
				return true;
			return (from DatabaseObjectNode childNode in assumedParent.Nodes select IsParentOf(childNode, child)).Any(
				isParent => isParent);
		}

		private int GetDepth()
		{
			// Counts parent steps up to the root, then subtracts one for a node without children.
			// For example, a childless node three steps below the root gives 3 - 1 = 2.
			int depth = 0;
			for (var currNode = m_SelectedNode; currNode.Parent != null; currNode = currNode.Parent)
				depth++;
			if (!m_SelectedNode.Nodes.Any())
				depth--;
			return depth;
		}
    }
}
