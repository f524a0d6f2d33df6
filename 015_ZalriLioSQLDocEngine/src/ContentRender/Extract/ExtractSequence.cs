/*
 * Adds an Owner row for a sequence, linked to its owner, and exposes the sequence's extended
 * properties and permissions. A missing sequence leaves the owner value and the extended
 * properties null.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractSequence : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
    {
        private readonly Sequence m_Sequence;

        public ExtractSequence(RenderContext render, ObjectNode node) : base(render, node)
        {
            m_Sequence = (Sequence)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return m_Sequence == null ? null : m_Sequence.ExtendedProperties; }
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            if (m_Sequence != null)
            {
                Add(Prop.Owner, LinkToOwner(m_Sequence.Owner));
            }
            else
            {
                // Typed as Content so the call binds to the same Add overload as the branch above.
                // The Owner row still appears, with a null value, when the sequence is absent.
                Add(Prop.Owner, (Content)null);
            }
        }
    }
}
