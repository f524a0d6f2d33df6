using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Adapts an object from the SQL Compare engine to the view this engine uses.
    /// </summary>
    public interface ISqlCompareDatabaseObjectAdapter
    {
        string Name { get; }
        string FullyQualifiedName { get; }
        Database Database { get; }
        string Owner { get; }
        /// <summary>
        /// True if the source is a SQL object which can be compared
        /// using SQL Compare, i.e. identifiable in the metadata.
        /// </summary>
        bool IsSqlCompareIDatabaseObject { get; }
        /// <summary>
        /// True if the source is identifiable in the SQL
        /// sysobjects table using its ID column.
        /// </summary>
        bool IsSysObjectsIdentifiable { get; }
        /// <summary>
        /// Meaningful only when IsSysObjectsIdentifiable is true.
        /// </summary>
        int SysObjectsID { get; }
        bool IsSystemObject { get; }
        bool HasSqlCompareDatabase { get; }
        bool HasFullyQualifiedName { get; }
        bool HasOwner { get; }
        DependencyViewerObjectType ObjectType { get; }
        /// <summary>
        /// Contained object
        /// </summary>
        object Wrapped { get; }
    }
}
