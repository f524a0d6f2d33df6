/*
 * Builds a tree of Content nodes through a stack of nested builders. Begin pushes a child builder
 * wrapping an optional tag, and every Add goes to whichever builder is innermost. End closes that
 * builder into one Content and appends it to its parent. Helper methods make leaf content (runs,
 * raw text, images, yes/no marks, links) and tagged groups, and turn empty text into an Empty tag.
 * Begin and End calls must pair up, since End pops whatever builder is innermost.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  class ContentBuilder : IContentBuilder
  {
    readonly ITagged m_Tagged;
    readonly List<Content> m_Contents = new List<Content>();
    /// <summary>
    /// Innermost open builder. It starts as this, so Add writes to this instance's own list until
    /// Begin pushes a child.
    /// </summary>
    ContentBuilder m_Builder;

    public ContentBuilder()
        : this(null)
    {
    }

    public ContentBuilder(ITagged tagged)
        : this(tagged, null)
    {
    }

    ContentBuilder(ITagged tagged, ContentBuilder parent)
    {
      // Parent is the builder that GetEnd returns to, which forms the stack that End unwinds.
      Parent = parent;
      m_Builder = this;
      m_Tagged = tagged;
    }

    ContentBuilder Parent { get; }

    public virtual IList<Content> ToContents()
    {
      return new ReadOnlyCollection<Content>(m_Contents);
    }

    public virtual Content ToContent()
    {
      // Without a tag the children are collapsed by Single: none gives Empty, one is returned
      // unwrapped, and several become a Group.
      if (m_Tagged == null)
      {
        return Single(m_Contents);
      }
      return Content.New(m_Tagged, m_Contents);
    }

    public void Add(Content content)
    {
      // Writes through m_Builder rather than m_Contents, so the content lands in the innermost
      // open builder.
      m_Builder.m_Contents.Add(content);
    }

    public void AddRange(IEnumerable<Content> contents)
    {
      m_Builder.m_Contents.AddRange(contents);
    }

    public void AddTag(Tag tag, params Content[] contents)
    {
      Add(Content.New(new TaggedBase(tag), contents));
    }

    public void Begin()
    {
      Begin((ITagged)null);
    }

    public void End()
    {
      // GetEnd pops first, so Add then appends the finished content to the parent builder.
      Add(GetEnd());
    }
    public void AddRun(string s)
    {
      Add(Run(s));
    }

    public Content Tag(Tag tag, params Content[] contents)
    {
      return Content.New(new TaggedBase(tag), contents);
    }

    public void Begin(ITagged tagged)
    {
      // The new child records the current builder as its parent and becomes the target of later
      // Add calls.
      m_Builder = new ContentBuilder(tagged, m_Builder);
    }

    public void End(ITagged tagged)
    {
      // We don't actually check that what we're popping is what we expect.
      End();
    }

    public void BeginList()
    {
      Begin(Tags.List);
    }

    public void EndList()
    {
      End(Tags.List);
    }

    public void BeginTable()
    {
      Begin(Tags.Table);
    }

    public void EndTable()
    {
      End(Tags.Table);
    }

    public void BeginRow()
    {
      Begin(Tags.Row);
    }

    public void EndRow()
    {
      End(Tags.Row);
    }

    public void Add(ITagged tagged, params Content[] contents)
    {
      Add(Content.New(tagged, contents));
    }

    public Content GetEnd()
    {
      // Must follow a matching Begin: on the root builder Parent is null, so m_Builder would
      // become null.
      Content content = m_Builder.ToContent();
      m_Builder = m_Builder.Parent;
      return content;
    }

    public Content Single(params Content[] contents)
    {
      return Single((IList<Content>)contents);
    }

    public Content Single(IList<Content> contents)
    {
      if (contents.Count == 0)
      {
        return Empty();
      }
      if (contents.Count == 1)
      {
        return contents[0];
      }
      return Group(contents);
    }

    public Content Group(params Content[] contents)
    {
      return Group((IList<Content>)contents);
    }

    public Content Group(IList<Content> contents)
    {
      return Tag(Tags.Group, contents);
    }

    public void AddRaw(string s)
    {
      Add(Raw(s));
    }

    public Content Tag(Tag tag, IList<Content> contents)
    {
      return Content.New(new TaggedBase(tag), contents);
    }

    public Content LinkTo(string name, params Content[] contents)
    {
      return Content.New(LinkToTag(name), contents);
    }

    public Content LinkTarget(string name, params Content[] contents)
    {
      return Content.New(LinkTargetTag(name), contents);
    }

    public Content LinkTarget(DatabaseObjectNode node, params Content[] contents)
    {
      return Content.New(LinkTargetTag(node), contents);
    }

    public Content LinkToExternal(string name, string title, Content[] contents)
    {
      // With no name no link is made, but the contents are still wrapped in a Group so the text
      // stays.
      if (string.IsNullOrEmpty(name))
      {
        return Group(contents);
      }
      return Content.New(LinkToExternalTag(name, title), contents);
    }

    public Content LinkToExternal(string name, params Content[] contents)
    {
      return LinkToExternal(name, string.Empty, contents);
    }

    public void Begin(Tag tag)
    {
      Begin(new TaggedBase(tag));
    }

    public void End(Tag tag)
    {
      End(new TaggedBase(tag));
    }

    public void BeginGroup()
    {
      Begin(Tags.Group);
    }

    public void EndGroup()
    {
      End(Tags.Group);
    }

    public void Add(Prop prop, Content value = null)
    {
      if (value == null)
      {
        AddTag(prop);
        return;
      }
      AddTag(prop, value);
    }

    public void Add(Prop prop, string value)
    {
      // For tick/cross properties text becomes a yes/no mark: TryParse accepts "true" or "false"
      // in any letter case, then "1" and "0" are checked, and anything else falls through to a
      // plain run.
      if (prop.Style == Style.TickCross)
      {
        bool b;
        if (Boolean.TryParse(value, out b))
        {
          Add(prop, b);
          return;
        }

        if (value == "1")
        {
          Add(prop, true);
          return;
        }
        if (value == "0")
        {
          Add(prop, false);
          return;
        }
      }
      Add(prop, Run(value));
    }

    public void Add(Prop prop, bool b)
    {
      Add(prop, Bool(b));
    }

    public void Add(Prop prop, int i)
    {
      // Going through the string overload lets 1 and 0 on a tick/cross property become marks. For
      // example, Add(prop, 1) reaches Bool(true) and adds Tags.Yes as the value.
      Add(prop, i.ToString());
    }

    public void Add(params Prop[] props)
    {
      foreach (Prop prop in props)
      {
        // The cast picks the Content overload, which adds the bare property tag with no value.
        Add(prop, (Content)null);
      }
    }

    protected void BeginSection(Section section)
    {
      Begin(section);
    }

    protected void EndSection()
    {
      End();
    }

    protected delegate void ExtractSectionFn();

    /// <summary>
    /// Begin, extract and End run in that order, so everything extract adds is nested inside the
    /// section.
    /// </summary>
    protected void AddSection(Section section, ExtractSectionFn extract)
    {
      BeginSection(section);
      extract();
      EndSection();
    }

    public Content Empty()
    {
      return Tag(Tags.Empty);
    }

    public Content Run(string s)
    {
      // Null and empty text both yield the Empty tag instead of a run.
      if (string.IsNullOrEmpty(s))
      {
        return Empty();
      }
      return Content.New(new TaggedRun(s));
    }

    public Content Raw(string s)
    {
      if (string.IsNullOrEmpty(s))
      {
        return Empty();
      }
      return Content.New(new TaggedRaw(s));
    }

    public Content Image(string name, string altText)
    {
      return Content.New(new TaggedImage(name, altText));
    }

    public Content Bool(bool b)
    {
      return Tag(b ? Tags.Yes : Tags.No);
    }

    public ITagged LinkToExternalTag(string name)
    {
      return new LinkSourceExternal(name);
    }

    public ITagged LinkToExternalTag(string name, string title)
    {
      return new LinkSourceExternal(name, title);
    }

    public ITagged LinkToTag(string name)
    {
      return new LinkSource(name);
    }

    public LinkTarget LinkTargetTag(string name)
    {
      return new LinkTarget(name);
    }

    public ITagged LinkToTag(DatabaseObjectNode node)
    {
      return new LinkSource(node);
    }

    public LinkTarget LinkTargetTag(DatabaseObjectNode node)
    {
      return new LinkTarget(node);
    }

    public ITagged LinkToTag(DatabaseObjectNode node, string name)
    {
      return new LinkSource(node, name);
    }

    public LinkTarget LinkTargetTag(DatabaseObjectNode node, string name)
    {
      return new LinkTarget(node, name);
    }

    public Content LinkTo(DatabaseObjectNode node, params Content[] contents)
    {
      return Content.New(LinkToTag(node), contents);
    }

    public Content EditableDescription(Uri uri, string value, string defaultText = "Add MS_Description")
    {
      // defaultText is passed along with the URI and value, and defaults to a prompt about
      // MS_Description.
      return Content.New(new TaggedEditableDescription(uri, value, defaultText));
    }
  }
}
