// Stand-in for the comparison engine's IField (ZalriLio.SQLCompare.Engine): a column of a table,
// view or table type.

using ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums;

namespace ZalriLio.SQLCompare.Engine
{
    public interface IField : IDatabaseObject
    {
        string TypeName { get; }
        string TypeSchemaName { get; }
        string FullyQualifiedTypeName { get; }
        string PseudoNameOrQualifiedName { get; }
        SqlType SqlType { get; }
        int DefinedSize { get; }
        int Precision { get; }
        int Scale { get; }
        bool Identity { get; }
        decimal IdentitySeed { get; }
        decimal IdentityIncrement { get; }
        bool ColumnSet { get; }
        bool Filestream { get; }
        GraphType GraphType { get; }
        Rule Rule { get; }
        XmlSchemaCollection XmlSchemaCollection { get; }
    }
}
