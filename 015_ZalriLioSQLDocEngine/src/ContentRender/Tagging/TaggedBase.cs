/*
 * Minimal ITagged carrying only a tag; two values are equal whenever their tags are the same
 * instance, whatever their concrete types.
 */
using System;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
    internal class TaggedBase : ITagged
    {
        public TaggedBase(Tag tag)
        {
            Tag = tag;
        }

        public Tag Tag { get; }

        public bool Equals(ITagged other)
        {
            return Tag.Equals(other.Tag);
        }

        public override string ToString()
        {
            return "TaggedBase(" + Tag + ")";
        }
    }
}
