/*
 * Tags a piece of plain text and compares instances by that text. A null text hashes to 0.
 */
using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
  internal class TaggedRun : ITagged, IEquatable<TaggedRun>
  {
    public TaggedRun(string text)
    {
      Text = text;
    }

    public string Text { get; }

    public bool Equals(TaggedRun taggedRun)
    {
      if (ReferenceEquals(null, taggedRun))
      {
        return false;
      }

      // This is the static object.Equals, so two null texts count as equal.
      return Equals(Text, taggedRun.Text);
    }

    public virtual Tag Tag
    {
      get { return Tags.Run; }
    }

    public bool Equals(ITagged other)
    {
      return Equals(other as TaggedRun);
    }

    public override string ToString()
    {
      return "\"" + Text + "\"";
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      // The as-cast accepts subclasses, unlike a strict type check, so a derived run with the same
      // text compares equal.
      return Equals(obj as TaggedRun);
    }

    public override int GetHashCode()
    {
      if (Text == null)
      {
        return 0;
      }

      return Text.GetHashCode();
    }
  }
}
