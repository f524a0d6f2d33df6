// Stand-in for the comparison engine's EventNotifications collection (ZalriLio.SQLCompare.Engine).

namespace ZalriLio.SQLCompare.Engine
{
    public class EventNotifications : KeyedCollection<EventNotification>
    {
    }
}
