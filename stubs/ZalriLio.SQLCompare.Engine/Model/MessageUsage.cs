// Stand-in for the comparison engine's MessageUsage (ZalriLio.SQLCompare.Engine): a message type
// that a contract names. Registration reads none.

namespace ZalriLio.SQLCompare.Engine
{
    public class MessageUsage
    {
        public MessageType MessageType { get; set; }
    }
}
