// Stand-in for the comparison engine's Permissions collection (ZalriLio.SQLCompare.Engine). Registration
// reads none.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class Permissions : List<Permission>
    {
    }
}
