// Stand-in for the comparison engine's MessageTypeValidation (ZalriLio.SQLCompare.Engine): the values its callers name.

namespace ZalriLio.SQLCompare.Engine
{
    public enum MessageTypeValidation
    {
        None,
        Empty,
        Well_Formed_XML,
        Valid_XML,
    }
}
