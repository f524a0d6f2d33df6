/*
 * Text run whose tag is overridden to Tags.Raw; the text is kept by TaggedRun.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    class TaggedRaw : TaggedRun
    {
        public TaggedRaw(string text)
            : base(text)
        {
        }

        public override Tag Tag => Tags.Raw;
    }
}
