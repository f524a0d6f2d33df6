// Stand-in for the comparison engine's FileGroups (ZalriLio.SQLCompare.Engine): the filegroup
// names a partition scheme spans.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class FileGroups : List<string>
    {
    }
}
