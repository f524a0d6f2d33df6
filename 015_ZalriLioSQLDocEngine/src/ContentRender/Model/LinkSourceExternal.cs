/*
 * Marks a named link source with the external-link tag, with an optional title.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal class LinkSourceExternal : LinkSource
  {
    public LinkSourceExternal(string name) : base (name)
    {
      // Without a title, Title reads as an empty string rather than null.
      m_Title = string.Empty;
    }

    public LinkSourceExternal(string name, string title) : base (name)
    {
      m_Title = title;
    }

    public override Tag Tag
    {
      get { return Tags.LinkSourceExternal; }
    }
  }
}
