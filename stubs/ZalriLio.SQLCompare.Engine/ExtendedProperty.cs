// Stand-in for the comparison engine's ExtendedProperty (ZalriLio.SQLCompare.Engine): one extended
// property, addressed by up to three levels of type and name.

namespace ZalriLio.SQLCompare.Engine
{
    public class ExtendedProperty
    {
        public string Type0 { get; set; }
        public string Name0 { get; set; }
        public string Type1 { get; set; }
        public string Name1 { get; set; }
        public string Type2 { get; set; }
        public string Name2 { get; set; }
        public string Name { get; set; }
        public string Level2Type { get { return Type2; } }
        public string Level2Name { get { return Name2; } }
        public SqlValue Value { get; set; }
    }
}
