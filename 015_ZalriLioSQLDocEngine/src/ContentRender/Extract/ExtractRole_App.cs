/*
 * For application roles, fills the owner slot with a link to the role's default schema rather than
 * an owner.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractRole_App : ExtractRole
    {
        public ExtractRole_App(RenderContext render, ObjectNode node) : base(render, node) {}

        public override void ExtractOwnerProperty()
        {
            // A null Role still adds the property, with a null value.
            Add(Prop.DefaultSchema, Role != null ? LinkToOwner(Role.DefaultSchema) : null);
        }
    }
}
