// Stand-in for the comparison engine's IDatabaseObject (ZalriLio.SQLCompare.Engine): one object
// of a registered database's model.

using ZalriLio.Shared.ComparisonInterfaces.TSql;

namespace ZalriLio.SQLCompare.Engine
{
    public interface IDatabaseObject : ITSqlObject
    {
        string Name { get; }
        string Owner { get; }
        string FullyQualifiedName { get; }
        Database Database { get; }
    }
}
