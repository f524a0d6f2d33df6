// Stand-in for the comparison engine's Difference (ZalriLio.SQLCompare.Engine): one object
// paired across two databases, and how they differ.

using ZalriLio.Shared.ComparisonInterfaces;

namespace ZalriLio.SQLCompare.Engine
{
    public class Difference
    {
        public Difference(DifferenceType type, IDatabaseObject objectIn1, IDatabaseObject objectIn2)
        {
            Type = type;
            ObjectIn1 = objectIn1;
            ObjectIn2 = objectIn2;
        }

        public DifferenceType Type { get; }
        public IDatabaseObject ObjectIn1 { get; }
        public IDatabaseObject ObjectIn2 { get; }
        public ObjectType DatabaseObjectType { get { return (ObjectIn1 ?? ObjectIn2).ObjectType; } }
        public string Name { get { return (ObjectIn1 ?? ObjectIn2).FullyQualifiedName; } }
    }
}
