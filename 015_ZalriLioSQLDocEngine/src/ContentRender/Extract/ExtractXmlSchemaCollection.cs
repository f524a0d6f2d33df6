/*
 * Supplies the page for an XML schema collection: its extended properties and permissions through
 * the two interfaces, and its owner as a linked property.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    /// <summary>
    /// Page for an XML schema collection: its owner, permissions and extended properties; the
    /// base class adds the script.
    /// </summary>
    internal class ExtractXmlSchemaCollection : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
    {
        private readonly XmlSchemaCollection m_Collection;

        public ExtractXmlSchemaCollection(RenderContext render, ObjectNode node)
            : base(render, node)
        {
            // The cast throws if Item is another type. A null Item leaves the field null, which
            // the members below allow for.
            m_Collection = (XmlSchemaCollection)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return m_Collection == null ? null : m_Collection.ExtendedProperties; }
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            Add(Prop.Owner, m_Collection != null ? LinkToOwner(m_Collection.Owner) : null);
        }
    }
}
