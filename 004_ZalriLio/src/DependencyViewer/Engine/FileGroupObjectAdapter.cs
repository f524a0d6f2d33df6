using System;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// This type supports the ZalriLio.DependencyViewer.Engine infrastructure and is not intended to be used directly from your code.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class FileGroupObjectAdapter : AbstractSqlCompareDatabaseObjectAdapter
    {
        private static readonly System.Resources.ResourceManager s_Resources = new System.Resources.ResourceManager(typeof(FileGroupObjectAdapter));

        private const string ERR_NOTAVAILABLE = "ERR_NOTAVAILABLE";

        /// <summary>
        /// The null check runs after the base constructor has already received the argument.
        /// </summary>
        public FileGroupObjectAdapter(DVFileGroup fileGroup) : base(fileGroup) {
            if(fileGroup == null) throw new ArgumentNullException("fileGroup");
        }

        public DVFileGroup FileGroup => m_Wrapped as DVFileGroup;

        /// <summary>
        /// Only Name is available; the other identity members below throw.
        /// </summary>
        public override String Name => FileGroup.Name;

        /// <summary>
        /// Callers should check HasFullyQualifiedName first.
        /// </summary>
        public override String FullyQualifiedName => throw new InvalidOperationException(s_Resources.GetString(ERR_NOTAVAILABLE));

        /// <summary>
        /// Callers should check HasSqlCompareDatabase first.
        /// </summary>
        public override ZalriLio.SQLCompare.Engine.Database Database => throw new InvalidOperationException(s_Resources.GetString(ERR_NOTAVAILABLE));

        /// <summary>
        /// Owner is not available for a DVFileGroup.
        /// </summary>
        /// <exception cref="InvalidOperationException">Always thrown.</exception>
        public override String Owner => throw new InvalidOperationException(s_Resources.GetString(ERR_NOTAVAILABLE));

        /// <summary>
        /// False; DVFileGroup objects are not backed by instances of ZalriLio.SQLCompare.Engine.IDatabaseObject.
        /// </summary>
        public override bool IsSqlCompareIDatabaseObject => false;

        /// <summary>
        /// False; DVFileGroup objects do not have a Database object.
        /// as a result, very few operations may be performed on this object.
        /// </summary>
        public override bool HasSqlCompareDatabase => false;

        /// <summary>
        /// False; DVFileGroup objects do not have a FullyQualifiedName property.
        /// </summary>
        public override bool HasFullyQualifiedName => false;

        /// <summary>
        /// False; DVFileGroup objects do not have an Owner property.
        /// </summary>
        public override bool HasOwner => false;

        /// <summary>
        /// Lets callers tell this adapter apart without a type check.
        /// </summary>
        public override DependencyViewerObjectType ObjectType => DependencyViewerObjectType.FileGroup;
    }
}
