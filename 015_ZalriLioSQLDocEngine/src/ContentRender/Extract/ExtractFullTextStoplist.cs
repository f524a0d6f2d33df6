/*
 * Renders a full-text stoplist, whose only property is its owner, shown as a link to that owner.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractFullTextStoplist : ExtractDatabaseObject
    {
        private readonly FullTextStoplist m_FullTextStoplist;

        public ExtractFullTextStoplist(RenderContext render, ObjectNode node)
            : base(render, node)
        {
            m_FullTextStoplist = (FullTextStoplist) Item;
        }

        public override void ExtractProperties()
        {
            if (m_FullTextStoplist != null)
            {
                Add(Prop.Owner, LinkToOwner(m_FullTextStoplist.Owner));
            }
            else
            {
                // With no stoplist object the Owner row is still added, with null content; the
                // cast selects the overload that takes content.
                Add(Prop.Owner, (Content) null);
            }
        }
    }
}
