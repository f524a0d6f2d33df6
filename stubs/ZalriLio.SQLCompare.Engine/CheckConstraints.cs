// Stand-in for the comparison engine's CheckConstraints collection (ZalriLio.SQLCompare.Engine): a table's
// CheckConstraints, found by name.

using System;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class CheckConstraints : List<CheckConstraint>
    {
        public CheckConstraint this[string name]
        {
            get { return Find(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
