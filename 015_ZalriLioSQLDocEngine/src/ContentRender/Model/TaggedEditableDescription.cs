/*
 * Option editor tag for an editable description at a Uri, holding the current value and a default
 * text, which equality ignores.
 */
using System;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    class TaggedEditableDescription : TaggedOptionBase
    {
        public TaggedEditableDescription(Uri uri, string value,
            string defaultText)
            : base(uri, value)
        {
            DefaultText = defaultText;
        }

        public override Tag Tag => Tags.EditableDescription;

        public string DefaultText { get; }
    }
}
