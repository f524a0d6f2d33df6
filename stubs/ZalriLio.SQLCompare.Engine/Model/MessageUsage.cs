// Stand-in for the comparison engine's MessageUsage (ZalriLio.SQLCompare.Engine): a message type
// that a contract names. Registration reads none.

namespace ZalriLio.SQLCompare.Engine
{
    public class MessageUsage
    {
        public MessageType MessageType { get; set; }
        public bool SentByInitiator { get; set; }
        public bool SentByTarget { get; set; }
    }
}
