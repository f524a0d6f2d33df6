// Stand-in for the comparison engine's ForeignKeys collection (ZalriLio.SQLCompare.Engine): a table's
// ForeignKeys, found by name.

using System;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class ForeignKeys : List<ForeignKey>
    {
        public ForeignKey this[string name]
        {
            get { return Find(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
