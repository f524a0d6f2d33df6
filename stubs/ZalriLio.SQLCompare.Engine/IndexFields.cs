// Stand-in for the comparison engine's IndexFields collection (ZalriLio.SQLCompare.Engine): the
// key columns of an index, found by name.

using System;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class IndexFields : List<IndexField>
    {
        public IndexField this[string name]
        {
            get { return Find(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
