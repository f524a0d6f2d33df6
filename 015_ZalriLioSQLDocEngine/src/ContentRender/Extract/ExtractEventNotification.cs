/*
 * Renders an event notification page: the owner, broker instance, fan-in and target service, plus
 * a section listing each event type it subscribes to. Extended properties for a notification are
 * stored under the queue that holds it, so GetExtendedPropertyInfo first looks for that queue
 * among the database's queues. When no queue is found it uses the standard lookup for the object.
 * A missing notification item gives empty property values and an empty event-type list, not a
 * failure.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Descriptions;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractEventNotification : ExtractDatabaseObject, IHasExtendedProperties
    {
        private readonly EventNotification m_EventNotification;

        public ExtractEventNotification(RenderContext render, ObjectNode node)
            : base(render, node)
        {
            m_EventNotification = (EventNotification)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get
            {
                if (m_EventNotification == null) return null;
                return m_EventNotification.ExtendedProperties;
            }
        }


        public override ExtendedPropertyInfo GetExtendedPropertyInfo()
        {
            var notification = m_EventNotification;
            // GetQueue returns null for a missing notification or database, which sends these
            // cases to the base lookup.
            Queue queue = GetQueue(m_EventNotification);
            if (queue == null)
                return base.GetExtendedPropertyInfo();
            // The lookup names the queue as the parent object, then the notification as its child
            // by name.
            return ExtendedPropertyHelper.GetExtendedPropertyInfo(ServerName, DatabaseName, SQLDocObjectType.Queue,
                                             queue.Owner, queue.Name, SQLDocObjectType.EventNotification,
                                             notification.Name);
        }

        public override void ExtractExtraSections()
        {
            AddEventTypes();
        }

        public override void ExtractProperties()
        {
            var noti = m_EventNotification;
            if (noti != null)
            {
                Add(Prop.Owner, LinkToOwner(noti.Owner));
                Add(Prop.BrokerInstance, noti.BrokerInstance);
                Add(Prop.FanIn, noti.FanIn);
                // The service is linked by its name and object type, not through a model object.
                Add(Prop.Service, LinkToSQLCompareObject(noti.ServiceName, SQLDocObjectType.Service));
            }
            else
                Add(new[] { Prop.Owner, Prop.BrokerInstance, Prop.FanIn, Prop.Service });
        }

        public void AddEventTypes()
        {
            BeginSection(Sections.EventTypes);
            BeginList();
            if (m_EventNotification != null)
            {
                foreach (EventType eventType in m_EventNotification.EventTypes)
                {
                    AddRun(eventType.ToString());
                }
            }
            End();
            EndSection();
        }

        /// <summary>
        /// Scans each queue's notification list and returns the first queue that contains this
        /// notification. It stops the outer loop as soon as the inner loop finds a match, and it
        /// returns null when none is found.
        /// </summary>
        private static Queue GetQueue(IDatabaseObject eventNotification)
        {
            Queue queue = null;
            if (eventNotification != null && eventNotification.Database != null)
            {
                foreach (Queue q in eventNotification.Database.Queues)
                {
                    foreach (var noti in q.EventNotifications)
                    {
                        if (noti == eventNotification)
                        {
                            queue = q;
                            break;
                        }
                    }
                    if (queue != null)
                        break;
                }
            }
            return queue;
        }
    }
}
