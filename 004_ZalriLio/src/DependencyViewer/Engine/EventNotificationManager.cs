/*
 * Collects the event notifications of a database, its queues and its services into one table keyed
 * by fully qualified name. It then serves lookup, membership tests, removal and enumeration of the
 * stored notifications. The constructor fills the table once, and the first notification seen for
 * a name is kept. Case sensitivity is fixed at construction and decides whether names that differ
 * only in case collide.
 */
using System;
using System.Collections;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class EventNotificationManager : IEnumerable
    {
        private readonly IDictionary m_Notifications;

        public EventNotificationManager(ZalriLio.SQLCompare.Engine.Database database, bool caseSensitive)
        {
            IsCaseSensitive = caseSensitive;
            // In case-insensitive mode, the invariant-culture ignore-case comparer makes "dbo.N"
            // and "DBO.n" the same key.
            m_Notifications = caseSensitive ? (IDictionary) new Hashtable() : new Hashtable(StringComparer.InvariantCultureIgnoreCase);

            // The order of the sources matters because GrabNotifications skips names already
            // present, so database-level entries win over queue entries, and queue entries win
            // over service entries.
            GrabNotifications(database.EventNotifications);
            foreach (ZalriLio.SQLCompare.Engine.Queue queue in database.Queues)
            {
                GrabNotifications(queue.EventNotifications);
            }
            foreach (ZalriLio.SQLCompare.Engine.Service service in database.Services)
            {
                GrabNotifications(service.EventNotifications);
            }
        }

        internal bool IsCaseSensitive { get; }

        /// <summary>
        /// Gives null for an unknown name, because the Hashtable indexer returns null for a missing
        /// key.
        /// </summary>
        public ZalriLio.SQLCompare.Engine.EventNotification this[string fullyQualifiedName] => m_Notifications[fullyQualifiedName] as ZalriLio.SQLCompare.Engine.EventNotification;

        public IEnumerator GetEnumerator()
        {
            // Enumerates in the Hashtable's own order, not in the order the notifications were
            // added.
            return m_Notifications.Values.GetEnumerator();
        }

        public bool Contains(string fullyQualifiedName)
        {
            return m_Notifications.Contains(fullyQualifiedName);
        }

        public bool Contains(ZalriLio.SQLCompare.Engine.EventNotification notification)
        {
            return Contains(notification.FullyQualifiedName);
        }

        public void RemoveEventNotification(string fullyQualifiedName)
        {
            m_Notifications.Remove(fullyQualifiedName);
        }

        private void GrabNotifications(ZalriLio.SQLCompare.Engine.EventNotifications notifications)
        {
            // A null collection is skipped, so an owner without notifications adds nothing.
            if (notifications == null) return;
            foreach (ZalriLio.SQLCompare.Engine.EventNotification notification in notifications)
            {
                if (!m_Notifications.Contains(notification.FullyQualifiedName))
                {
                    m_Notifications.Add(notification.FullyQualifiedName, notification);
                }
            }
        }
    }
}
