/*
 * Renders a default object's page. Its only property is the owner, linked when the object exists
 * and left empty when the node has no item, and its extended properties are read straight from the
 * default.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractDefault : ExtractDatabaseObject, IHasExtendedProperties
    {
        private readonly Default m_Default;

        public ExtractDefault(RenderContext render, ObjectNode node)
            : base(render, node)
        {
            m_Default = (Default)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get
            {
                if (m_Default == null) return null;
                return m_Default.ExtendedProperties;
            }
        }

        public override void ExtractProperties()
        {
            Add(Prop.Owner, (m_Default != null) ? LinkToOwner(m_Default.Owner) : null);
        }
    }
}
