/*
 * Renders a service's properties and two extra sections: its Queue as a link by name, then lists
 * of contracts and event notifications linked by fully qualified name. It also exposes the
 * service's extended properties and permissions. With no service item, the Queue value is null and
 * both sections are still written, each with an empty list.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractService : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
    {
        private readonly Service m_Service;

        public ExtractService(RenderContext render, ObjectNode node) : base(render, node)
        {
            m_Service = (Service)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return m_Service == null ? null : m_Service.ExtendedProperties; }
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            Add(Prop.Queue, m_Service != null ? LinkToSQLCompareObjectName(m_Service.Queue) : null);
        }

        public override void ExtractExtraSections()
        {
            AddContracts();
            AddEventNotifications();
        }

        /// <summary>
        /// Contracts are linked with LinkToSQLCompareObjectFQN, while the queue above uses
        /// LinkToSQLCompareObjectName. The section and list are opened even when the service is
        /// missing, so the heading always appears.
        /// </summary>
        private void AddContracts()
        {
            BeginSection(Sections.Contracts);
            BeginList();

            if (m_Service != null)
            {
                foreach (var contract in m_Service.Contracts)
                    Add(LinkToSQLCompareObjectFQN(contract));
            }

            End();
            EndSection();
        }

        /// <summary>
        /// Same layout as AddContracts, over the service's event notifications.
        /// </summary>
        private void AddEventNotifications()
        {
            BeginSection(Sections.EventNotifications);
            BeginList();

            if (m_Service != null)
            {
                foreach (var eventNotification in m_Service.EventNotifications)
                    Add(LinkToSQLCompareObjectFQN(eventNotification));
            }

            End();
            EndSection();
        }
    }
}
