/*
 * Adds an Owner row for a search property list, linked to its owner, and exposes its permissions;
 * it implements no extended properties.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractSearchPropertyList : ExtractDatabaseObject, IHasPermissions
    {
        private readonly SearchPropertyList m_SearchPropertyList;

        public ExtractSearchPropertyList(RenderContext render, ObjectNode node) : base(render, node)
        {
            m_SearchPropertyList = (SearchPropertyList)Item;
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            if (m_SearchPropertyList != null)
            {
                Add(Prop.Owner, LinkToOwner(m_SearchPropertyList.Owner));
            }
            else
            {
                // The cast to Content makes a bare null bind to the Add overload taking Content.
                // The Owner row is therefore kept, with a null value, when the item is missing.
                Add(Prop.Owner, (Content)null);
            }
        }
    }
}
