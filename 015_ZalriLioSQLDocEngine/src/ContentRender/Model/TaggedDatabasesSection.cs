/*
 * Tag for the databases section carrying a count; equality compares only the tag, so the count is
 * ignored.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    class TaggedDatabasesSection : TaggedBase
    {
        public TaggedDatabasesSection(int count)
            : base(Sections.Databases)
        {
            Count = count;
        }

        public int Count { get; }
    }
}
