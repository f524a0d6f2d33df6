// Stand-in for the comparison engine's EventTypes collection (ZalriLio.SQLCompare.Engine). Registration
// reads none.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class EventTypes : List<EventType>
    {
    }
}
