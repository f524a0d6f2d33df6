/*
 * A link carrying the LinkTarget tag. Its name, node or both go to TaggedLink, as in LinkSource
 * but with the other tag.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal class LinkTarget : TaggedLink
  {
    public LinkTarget(string name) : base(name) { }
    public LinkTarget(DatabaseObjectNode node) : base(node) { }
    public LinkTarget(DatabaseObjectNode node, string name) : base(node, name) { }

    public override Tag Tag => Tags.LinkTarget;
  }
}
