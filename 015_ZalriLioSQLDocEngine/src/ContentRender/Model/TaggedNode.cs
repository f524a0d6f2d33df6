/*
 * Wraps a database object node with a region tag chosen from its node type, and turns a node tree
 * into nested content. BuildTreeFromNode walks the tree depth-first. For each node it opens a
 * builder scope, recurses into the children, then closes the scope, so the content follows the
 * node hierarchy.
 */
using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal class TaggedNode : ITagged
  {
    public TaggedNode(DatabaseObjectNode databaseObjectNode)
    {
      Node = databaseObjectNode;
      // This throws ArgumentOutOfRangeException for any node type that the switch below does not
      // map.
      Tag = GetTagFromNodeType(Node.NodeType);
    }

    public DatabaseObjectNode Node { get; }

    public Tag Tag { get; }

    public bool Equals(ITagged other)
    {
      var otherAsTaggedNode = other as TaggedNode;
      // Both the tag and the node are compared by reference, so two wrappers of the same node
      // object are equal.
      return otherAsTaggedNode != null && ReferenceEquals(Tag, otherAsTaggedNode.Tag) && ReferenceEquals(Node, otherAsTaggedNode.Node);
    }

    public static Content BuildTreeFromNode(DatabaseObjectNode tree)
    {
      var b = new ContentBuilder();
      BuildNode(b, tree);
      return b.ToContent();
    }

    public override string ToString()
    {
      return "TaggedNode(" + Tag.Name + "/" + Node.Name + ")";
    }

    internal static Tag GetTagFromNodeType(DatabaseObjectNode.NodeTypes nodeType)
    {
      switch (nodeType)
      {
        case DatabaseObjectNode.NodeTypes.Project:
          return Regions.ProjectNode;
        case DatabaseObjectNode.NodeTypes.Server:
        // Server and Servers share one tag.
        case DatabaseObjectNode.NodeTypes.Servers:
          return Regions.ServerNode;
        case DatabaseObjectNode.NodeTypes.Databases:
          return Regions.DatabaseCollectionNode;
        case DatabaseObjectNode.NodeTypes.Database:
          return Regions.DatabaseNode;
        case DatabaseObjectNode.NodeTypes.Folder:
          return Regions.FolderNode;
        case DatabaseObjectNode.NodeTypes.ObjectType:
          return Regions.TypedListNode;
        case DatabaseObjectNode.NodeTypes.DatabaseObject:
          return Regions.ObjectNode;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private static void BuildNode(ContentBuilder b, DatabaseObjectNode don)
    {
      var tag = new TaggedNode(don);
      b.Begin(tag);

      foreach (var child in don.Nodes)
      {
        BuildNode(b, child);
      }

      // Begin and End bracket the recursive calls, so each node's children are built between its
      // own Begin and End.
      b.End();
    }
  }
}
