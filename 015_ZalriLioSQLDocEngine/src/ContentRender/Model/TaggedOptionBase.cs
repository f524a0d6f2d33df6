/*
 * Base for option editor tags, each tying a tag to an option Uri and a string value.
 */
using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    internal abstract class TaggedOptionBase : ITaggedOption
    {
        protected TaggedOptionBase(Uri uri, string value)
        {
            Uri = uri;
            Value = value;
        }

        public abstract Tag Tag { get; }

        public Uri Uri { get; }
        public string Value { get; }

        public bool Equals(ITagged other)
        {
            // Any option editor with the same tag, Uri and value matches.
            var otherTagged = other as TaggedOptionBase;
            // Uri uses the System.Uri equality operator, so separate instances with the same
            // address match; fields added by subclasses take no part.
            return otherTagged != null
                && otherTagged.Tag == Tag
                && otherTagged.Uri == Uri
                && otherTagged.Value == Value;
        }
    }
}
