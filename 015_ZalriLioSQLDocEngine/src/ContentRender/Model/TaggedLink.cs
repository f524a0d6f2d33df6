/*
 * Base for link tags that carry a name, an optional database node and a title that subclasses set.
 * Equality compares the tag, title and node, but not the name.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal abstract class TaggedLink : ITagged
  {
    protected string m_Name;
    protected DatabaseObjectNode m_Node;
    protected string m_Title;

    protected TaggedLink(string name) : this(null, name)
    {
      m_Name = name;
    }

    /// <summary>
    /// A link built from a node alone gets an empty name, not null.
    /// </summary>
    protected TaggedLink(DatabaseObjectNode node) : this(node, "")
    {
    }

    protected TaggedLink(DatabaseObjectNode node, string name)
    {
      m_Node = node;
      m_Name = name;
    }

    public abstract Tag Tag { get; }

    public virtual string Name
    {
      get { return m_Name; }
    }

    public DatabaseObjectNode Node
    {
      get { return m_Node; }
    }

    public string Title
    {
      get { return m_Title; }
    }

    public bool Equals(ITagged other)
    {
      var otherAsTaggedLink = other as TaggedLink;
      // Tag and Node are compared by reference and Title by string value. A null Node equals only
      // another null Node.
      return otherAsTaggedLink != null && ReferenceEquals(Tag, otherAsTaggedLink.Tag) && Title == otherAsTaggedLink.Title && ReferenceEquals(Node, otherAsTaggedLink.Node);
    }

    public override string ToString()
    {
      return Tag + ":" + Name;
    }
  }


}
