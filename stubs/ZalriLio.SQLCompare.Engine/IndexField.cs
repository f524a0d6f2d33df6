// Stand-in for the comparison engine's IndexField (ZalriLio.SQLCompare.Engine): a column of an
// index key.

namespace ZalriLio.SQLCompare.Engine
{
    public class IndexField
    {
        public string Name { get; set; }
        public bool Descending { get; set; }
        public bool Included { get; set; }
        public string FullyQualifiedName { get { return "[" + Name + "]"; } }
    }
}
