/*
 * Gathers documentation data for a synonym. It exposes the synonym's extended properties and
 * permissions and adds a single References property that links to the object the synonym names.
 */
using JetBrains.Annotations;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Prop = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractSynonym :ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
    {
        #region Constants and Fields

        private readonly Synonym m_Synonym;

        #endregion

        #region Constructors and Destructors

        public ExtractSynonym( RenderContext render, [NotNull] ObjectNode node )
            : base( render, node )
        {
            // Cast of the node's item. A null item stays null and is checked by the getters and
            // ExtractProperties.
            m_Synonym = (Synonym) Item;
        }

        #endregion
        #region Public Properties
        public ExtendedProperties ExtendedProperties
        {
            get 
            {
                if ( m_Synonym == null )
                {
                    return null;
                }
                return m_Synonym.ExtendedProperties;
            }
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }
        #endregion

        #region Methods

        public override void ExtractProperties()
        {
            // When the synonym is missing, the References key still goes through this same call,
            // but with a null value instead of a link.
            Add(Prop.References, m_Synonym != null ? LinkToSQLCompareObjectByNameAlone(m_Synonym.ReferencedName) : null );
        }

        #endregion
    }
}
