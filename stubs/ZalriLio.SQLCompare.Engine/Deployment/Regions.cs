// Stand-in for the comparison engine's Regions (ZalriLio.SQLCompare.Engine.Deployment): a
// generated script, piece by piece.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine.Deployment
{
    public class Regions : List<Region>
    {
    }
}
