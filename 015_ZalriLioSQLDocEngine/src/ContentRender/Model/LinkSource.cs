/*
 * A link whose tag is LinkSource, built from a name, a database object node, or both, passed on to
 * TaggedLink.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal class LinkSource : TaggedLink
  {
    public LinkSource(string name) : base(name) { }

    public LinkSource(DatabaseObjectNode node) : base(node) { }

    public LinkSource(DatabaseObjectNode node, string name) : base(node, name) { }

    public override Tag Tag => Tags.LinkSource;
  }
}
