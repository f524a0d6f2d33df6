/*
 * Adds an Owner row for a schema, linked to its owner, and exposes the schema's extended
 * properties and its permissions through MaybeGetPermissions. A missing schema gives a null owner
 * value and null extended properties; the Owner row is not skipped.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractSchema : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
    {
        private readonly Schema m_Schema;

        public ExtractSchema(RenderContext render, ObjectNode node) : base(render, node)
        {
            m_Schema = (Schema)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return m_Schema == null ? null : m_Schema.ExtendedProperties; }
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            Add(Prop.Owner, m_Schema != null ? LinkToOwner(m_Schema.Owner) : null);
        }
    }
}
