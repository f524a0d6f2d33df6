// Stand-in for the comparison engine's ExtendedProperties (ZalriLio.SQLCompare.Engine): the
// extended properties of an object, found by their address and name. Registration reads none.

using System;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class ExtendedProperties : List<ExtendedProperty>
    {
        public ExtendedProperty this[string type0, string name0, string type1, string name1, string type2, string name2, string name]
        {
            get
            {
                return Find(p => Same(p.Type0, type0) && Same(p.Name0, name0) && Same(p.Type1, type1) && Same(p.Name1, name1)
                    && Same(p.Type2, type2) && Same(p.Name2, name2) && Same(p.Name, name));
            }
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);
        }
    }
}
