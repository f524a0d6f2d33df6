using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    /// <summary>
    /// Base for option editors, identified by tag, Uri and the value as a string.
    /// </summary>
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
            // Only a TaggedEditableDescription on the other side can match, so two toggles or two
            // dropdowns never compare equal.
            var otherTagged = other as TaggedEditableDescription;
            return otherTagged != null
                && otherTagged.Tag == Tag
                && otherTagged.Uri == Uri
                && otherTagged.Value == Value;
        }
    }
}
