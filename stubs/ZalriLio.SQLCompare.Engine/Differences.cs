// Stand-in for the comparison engine's Differences (ZalriLio.SQLCompare.Engine): the result of
// Database.CompareWith.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class Differences : List<Difference>
    {
    }
}
