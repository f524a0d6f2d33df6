using System;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// This type supports the ZalriLio.DependencyViewer.Engine infrastructure and is not intended to be used directly from your code.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ForeignKeyObjectAdapter : AbstractSqlCompareDatabaseObjectAdapter
    {
        private static readonly System.Resources.ResourceManager s_Resources = new System.Resources.ResourceManager(typeof(ForeignKeyObjectAdapter));

        private const string ERR_NOTAVAILABLE = "ERR_NOTAVAILABLE";

        /// <summary>
        /// No null check here, so a null key fails only later, when Name is read.
        /// </summary>
        public ForeignKeyObjectAdapter(ForeignKey foreignKey) : base(foreignKey) {}

        public ForeignKey ForeignKey => m_Wrapped as ForeignKey;

        public override String Name => ForeignKey.Name;

        /// <summary>
        /// Callers should check HasFullyQualifiedName before reading this.
        /// </summary>
        public override String FullyQualifiedName => throw new InvalidOperationException(s_Resources.GetString(ERR_NOTAVAILABLE));

        /// <summary>
        /// Database is not available for a foreign key.
        /// </summary>
        /// <exception cref="InvalidOperationException">Always thrown.</exception>
        public override Database Database => throw new InvalidOperationException(s_Resources.GetString(ERR_NOTAVAILABLE));

        /// <summary>
        /// Owner is not available for a foreign key.
        /// </summary>
        /// <exception cref="InvalidOperationException">Always thrown.</exception>
        public override String Owner => throw new InvalidOperationException(s_Resources.GetString(ERR_NOTAVAILABLE));

        /// <summary>
        /// False; ForeignKey objects are not backed by instances of IDatabaseObject.
        /// </summary>
        public override bool IsSqlCompareIDatabaseObject => false;

        /// <summary>
        /// False; ForeignKey objects do not have a Database object.
        /// as a result, very few operations may be performed on this object.
        /// </summary>
        public override bool HasSqlCompareDatabase => false;

        /// <summary>
        /// False; ForeignKey objects do not have a FullyQualifiedName property.
        /// </summary>
        public override bool HasFullyQualifiedName => false;

        /// <summary>
        /// False; ForeignKey objects do not have an Owner property.
        /// </summary>
        public override bool HasOwner => false;

        /// <summary>
        /// Lets callers tell this adapter apart without a type check.
        /// </summary>
        public override DependencyViewerObjectType ObjectType => DependencyViewerObjectType.ForeignKey;
    }
}
