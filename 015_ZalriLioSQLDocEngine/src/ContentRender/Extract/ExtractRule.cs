/*
 * Adds a single Owner row for a rule, linking to its owner, and exposes the rule's extended
 * properties. When the cast of Item yields null, the row is still added, and both its value and
 * the extended properties are null.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractRule : ExtractDatabaseObject, IHasExtendedProperties
    {
        private readonly Rule m_Rule;

        public ExtractRule(RenderContext render, ObjectNode node) : base(render, node)
        {
            m_Rule = (Rule)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return m_Rule == null ? null : m_Rule.ExtendedProperties; }
        }

        public override void ExtractProperties()
        {
            Add(Prop.Owner, m_Rule != null ? LinkToOwner(m_Rule.Owner) : null);
        }
    }
}
