using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;

namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	internal class TreeWithoutFolders : ContentRebuilder
	{
		public TreeWithoutFolders()
		{
			// Folder-region content is flattened into its parent, removing folder levels from the
			// output.
			OnTag(Regions.FolderNode, OmitNode);
		}

		private void OmitNode(Content content)
		{
			// Children are rebuilt in place of the folder, keeping their order.
			Rebuild(content.Children);
			//omits the folder node itself by doing nothing with it.
		}
	}
}
