/*
 * For database roles, records the Owner property as a link to the role's owner.
 */
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractRole_Database: ExtractRole
    {
        public ExtractRole_Database(RenderContext render, ObjectNode node) : base(render, node) {}

        public override void ExtractOwnerProperty()
        {
            // The cast requires Role to be a ScriptableDatabaseObject; a null Role adds Owner with
            // a null value.
            Add(Prop.Owner, Role != null ? LinkToOwner(((ScriptableDatabaseObject)Role).Owner) : null);
        }
    }
}
