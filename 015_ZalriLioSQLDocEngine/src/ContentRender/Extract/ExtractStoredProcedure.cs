/*
 * Gathers documentation data for a stored procedure. The constructor casts the node's item to a
 * StoredProcedure. The properties expose its extended properties, parameters and permissions, and
 * ExtractProperties adds its settings as tagged values. When the item is null, the getters return
 * null and ExtractProperties passes only the property keys.
 */
using System.Data.Odbc;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using JetBrains.Annotations;
using Prop = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;


namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractStoredProcedure : ExtractDatabaseObject, IHasExtendedProperties, IHasParameters, IHasPermissions
    {
        #region Constants and Fields

        private readonly StoredProcedure m_Procedure;

        #endregion

        #region Constructors and Destructors

        public ExtractStoredProcedure( RenderContext render,[NotNull] ObjectNode node )
            : base( render, node )
        {
            // A null item leaves m_Procedure null, and every member below checks for that. A
            // non-null item of another type makes this cast throw InvalidCastException.
            m_Procedure = (StoredProcedure) Item;
        }

        #endregion

        #region Public Properties

        public ExtendedProperties ExtendedProperties
        {
            get
            {
                if( m_Procedure == null )
                {
                    return null;
                }
                return m_Procedure.ExtendedProperties;
            }
        }

        /// <summary>
        /// Looks up the description by the Parameter child type and the parameter's name. A null
        /// param throws NullReferenceException before any lookup.
        /// </summary>
        public Content GetParameterDescription( Parameter param )
        {
            return GetDescriptionForChild( SQLDocObjectType.Parameter, param.Name );
        }

        public Parameters Parameters
        {
            get
            {
                if( m_Procedure == null )
                {
                    return null;
                }
                return m_Procedure.Parameters;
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
            if( m_Procedure != null )
            {
                Add( Prop.ANSINulls, m_Procedure.AnsiNullsOn ); 
                Add( Prop.QuotedIdentifiers, m_Procedure.QuotedIdentifierOn );
                Add( Prop.Encrypted, m_Procedure.Encrypted );
                Add( Prop.ExecuteAs, LinkToSQLCompareObjectName( m_Procedure.ExecuteAs ) );
                // Only CLR procedures get an Assembly entry, linked to the assembly object. Its
                // label joins the assembly name, class and method with dots, so Utils, StringOps
                // and Reverse give "Utils.StringOps.Reverse".
                if( m_Procedure.CLRObject )
                {
                    Add( Prop.Assembly, LinkToSQLCompareObject( m_Procedure.Assembly, string.Format( "{0}.{1}.{2}", m_Procedure.Assembly.Name, m_Procedure.AssemblyClass, m_Procedure.AssemblyMethod ) ) );
                }
            }
            else
            {
                Add( Prop.ANSINulls, Prop.QuotedIdentifiers, Prop.Encrypted, Prop.ExecuteAs, Prop.Assembly );
            }
        }
        #endregion
    }
}
