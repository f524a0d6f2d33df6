/*
 * Renders the property rows for a route taken from the node's item, and exposes the route's
 * extended properties and permissions to the rest of the renderer. When the route is present, each
 * row carries the route's value. When it is absent, the same six property names are passed to Add
 * with no values, so the rows are still listed.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractRoute : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
    {
        private readonly Route m_Route;

        public ExtractRoute(RenderContext render, ObjectNode node) : base(render, node)
        {
            m_Route = (Route)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return m_Route != null ? m_Route.ExtendedProperties : null; }
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            if (m_Route != null)
            {
                Add(Prop.Owner, LinkToOwner(m_Route.Owner));
                Add(Prop.BrokerInstance, m_Route.BrokerInstance);
                Add(Prop.Address, m_Route.Address);
                Add(Prop.MirrorAddress, m_Route.MirrorAddress);
                Add(Prop.RemoteServiceName, m_Route.RemoteServiceName);
                // Lifetime is shown as a short date only when HasLifeTime is set. Otherwise null
                // is passed, so an unset date is never printed.
                Add(Prop.Lifetime, m_Route.HasLifeTime ? m_Route.Lifetime.ToShortDateString() : null);
            }
            else
            {
                Add(Prop.Owner, Prop.BrokerInstance, Prop.Address, Prop.MirrorAddress, Prop.RemoteServiceName, Prop.Lifetime);
            }
        }
    }
}
