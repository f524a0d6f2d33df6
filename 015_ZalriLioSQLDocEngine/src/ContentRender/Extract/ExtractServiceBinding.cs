/*
 * Renders a service binding's properties and exposes its extended properties and permissions. When
 * the binding exists, it adds four rows: the anonymous flag, the owner as the Authorization row,
 * the user name as a link, and the remote service. When it is missing, the same four property
 * names are passed with no values.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractServiceBinding : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
    {
        private readonly ServiceBinding m_ServiceBinding;

        public ExtractServiceBinding(RenderContext render, ObjectNode node) : base(render, node)
        {
            m_ServiceBinding = (ServiceBinding)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return m_ServiceBinding == null ? null : m_ServiceBinding.ExtendedProperties; }
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        [DoNotCaptureVariables]
        public override void ExtractProperties()
        {
            if (m_ServiceBinding != null)
            {
                Add(Prop.AnonymousAuthentication, m_ServiceBinding.Anonymous);
                Add(Prop.Authorization, LinkToOwner(m_ServiceBinding.Owner));
                // UserName goes through LinkToOwner just as the owner does, so it is rendered as
                // the same kind of owner link, not as plain text.
                Add(Prop.UserName, LinkToOwner(m_ServiceBinding.UserName));
                Add(Prop.RemoteService, m_ServiceBinding.RemoteService);
            }
            else
            {
                Add(Prop.AnonymousAuthentication, Prop.Authorization, Prop.UserName, Prop.RemoteService);
            }
        }
    }
}
