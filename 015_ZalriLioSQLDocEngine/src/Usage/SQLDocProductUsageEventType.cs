/*
 * Gives the fixed event names sent as product usage events as static instances; the private
 * constructor stops other code from creating new names.
 */
namespace ZalriLio.SQLDoc.Engine.Usage
{
    public class SQLDocProductUsageEventType
    {
        private SQLDocProductUsageEventType(string eventType)
        {
            EventType = eventType;
        }

        /// <summary>
        /// SQLDocApplicationUsageHelper passes this string unchanged to the usage session.
        /// </summary>
        public string EventType { get; }

        public static SQLDocProductUsageEventType ServerConnected = new SQLDocProductUsageEventType("database.server.connected");
        public static SQLDocProductUsageEventType DatabaseObjectsSelected = new SQLDocProductUsageEventType("database.objects.selected");
        public static SQLDocProductUsageEventType DocumentationGenerated = new SQLDocProductUsageEventType("documentation.generated");
    }
}
