// Stand-in for the comparison interfaces' ITSqlObject (ZalriLio.Shared.ComparisonInterfaces.TSql):
// a schema object of a T-SQL database.

using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.Shared.ComparisonInterfaces.TSql
{
    public interface ITSqlObject
    {
        ObjectType ObjectType { get; }
    }
}
