/*
 * Fills a database user's property list with user type, login name, and links to its asymmetric
 * key, certificate and default schema. It also exposes database-level permissions, extended
 * properties and permissions through the implemented interfaces. When Item is null, m_User is
 * null, so both property getters return null and the properties are added by name only, with no
 * values.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    [DoNotCaptureFields]
    internal sealed class ExtractUser : ExtractDatabaseObject, IHasExtendedProperties, IHasDatabaseLevelPermissions, IHasPermissions
    {
        private readonly User m_User;

        [DoNotCaptureVariables]
        public ExtractUser(RenderContext render, ObjectNode node) : base(render, node)
        {
            // A non-null Item that is not a User makes this cast throw, so m_User is null only
            // when Item is null.
            m_User = (User)Item;
        }

        public DatabaseLevelPermissions DatabaseLevelPermissions
        {
            get
            {
                if (m_User == null)
                    return null;
                return m_User.DatabaseLevelPermissions;
            }
        }

        public ExtendedProperties ExtendedProperties
        {
            get
            {
                if (m_User == null)
                    return null;
                return m_User.ExtendedProperties;
            }
        }

        public Permissions Permissions
        {
            get
            {
                // Unlike the other two getters, this one does not check m_User and leaves the
                // result to MaybeGetPermissions.
                return MaybeGetPermissions();
            }
        }

        [DoNotCaptureVariables]
        public override void ExtractProperties()
        {
            if (m_User != null)
            {
                Add(Prop.UserType, m_User.UserType.ToString());
                Add(Prop.LoginName, m_User.LoginName);
                Add(Prop.AsymmetricKey, LinkToSQLCompareObject(m_User.AsymmetricKey, SQLDocObjectType.AsymmetricKey));
                Add(Prop.Certificate, LinkToSQLCompareObject(m_User.Certificate, SQLDocObjectType.Certificate));
                Add(Prop.DefaultSchema, LinkToSQLCompareObject(m_User.DefaultSchema, SQLDocObjectType.Schema));
            }
            else
                Add(Prop.UserType,
                    Prop.LoginName,
                    Prop.AsymmetricKey,
                    Prop.Certificate,
                    Prop.DefaultSchema);


        }
    }
}
