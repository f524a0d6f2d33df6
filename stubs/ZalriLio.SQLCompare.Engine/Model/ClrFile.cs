// Stand-in for the comparison engine's ClrFile (ZalriLio.SQLCompare.Engine): one file of a CLR
// assembly. Registration reads none.

namespace ZalriLio.SQLCompare.Engine
{
    public class ClrFile
    {
        public string Name { get; set; }
        public byte[] Contents { get; set; }
    }
}
