/*
 * Holds a tagged content node with an ordered list of child content. The constructor checks that
 * neither the list nor any child in it is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal class ContentBranch : Content
  {
    private readonly List<Content> m_Children;

    /// <summary>
    /// The cast sends the array to the validating overload below instead of back to this one.
    /// </summary>
    internal ContentBranch(ITagged tagged, params Content[] children)
      : this(tagged, (IEnumerable<Content>) children)
    {
    }

    internal ContentBranch(ITagged tagged, IEnumerable<Content> children)
      : base(tagged)
    {
      if (children == null)
      {
        throw new ArgumentNullException("children");
      }

      foreach (var c in children)
      {
        if (c == null)
        {
          throw new ArgumentNullException("children");
        }
      }

      // Copying the children means later changes to the caller's collection do not reach this
      // branch.
      m_Children = new List<Content>(children);
    }

    public override IList<Content> Children
    {
      // A new read-only wrapper is made on each call, so callers cannot add or remove children.
      get { return new ReadOnlyCollection<Content>(m_Children); }
    }
  }
}
