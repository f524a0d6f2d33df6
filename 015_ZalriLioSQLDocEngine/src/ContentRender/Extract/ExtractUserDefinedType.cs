/*
 * Builds the property list for a user-defined data type: nullability, base type, bound default and
 * rule, and a display length, plus an assembly link for CLR types. If the node item is null, the
 * same property names are still added, but without values. Extended properties and permissions are
 * also exposed for the shared rendering code.
 */
using System;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    class ExtractUserDefinedType : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
    {
        private readonly UserDefinedType m_UDT;

        public ExtractUserDefinedType(RenderContext render, ObjectNode node) : base(render, node)
        {
            // This is a direct cast, so a non-null item of another type throws here, while a null
            // item leaves m_UDT null.
            m_UDT = (UserDefinedType)Item;
        }

        #region IExtractor Members

        public ExtendedProperties ExtendedProperties
        {
            get { return m_UDT == null ? null : m_UDT.ExtendedProperties; }
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            if (m_UDT != null)
            {
                Add(Prop.AllowNulls, m_UDT.AllowNulls);
                Add(Prop.BaseTypeName, m_UDT.BaseTypeName);
                Add(Prop.Default, LinkToSQLCompareObjectName(m_UDT.Default));
                Add(Prop.BoundRule, LinkToSQLCompareObjectName(m_UDT.Rule));
                Add(Prop.Length, GetLength());
                if (m_UDT.CLRObject)
                {
                    // Only CLR types get an assembly row, and its label is built by
                    // GetAssemblyClass.
                    Add(Prop.Assembly, LinkToSQLCompareObject(m_UDT.Assembly, GetAssemblyClass()));
                }
            }
            else
            {
                Add(Prop.AllowNulls, Prop.BaseTypeName, Prop.Default, Prop.BoundRule, Prop.Length, Prop.Assembly);
            }
        }
        #endregion

        private string GetAssemblyClass()
        {
            // For example, assembly "Geo" with class "Point" gives the label "Geo.Point".
            return String.Format("{0}.{1}", m_UDT.Assembly.Name, m_UDT.AssemblyClass);
        }

        private string GetLength()
        {
            // Variable-length types show "max" when Length is zero or less, so nvarchar with -1
            // gives "max" and 50 gives "50". Large-object types always show "max". Other types
            // show an empty string for a negative length, and any other value, including 0, is
            // printed as a number.
            switch (m_UDT.BaseTypeName)
            {
                case "varchar":
                case "nvarchar":
                case "varbinary":
                    return m_UDT.Length <= 0 ? "max" : m_UDT.Length.ToString();
                case "image":
                case "text":
                case "ntext":
                    return "max";
                default:
                    return m_UDT.Length < 0 ? string.Empty : m_UDT.Length.ToString();
            }
        }
    }
}
