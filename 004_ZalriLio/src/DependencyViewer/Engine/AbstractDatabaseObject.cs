/*
 * Abstract base for the objects that the dependency viewer links with dependencies. Each object
 * holds a viewer ID, an optional owning database, and one collection each for incoming and
 * outgoing dependencies. Subclasses supply identity: short name, owner, qualified name and the
 * underlying adapter. The name properties take the server and database from the owning database
 * when there is one, and otherwise from QualifiedName. ToXml serializes these values, and
 * ClearDependencies unlinks the object from every neighbour on both sides.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    using System;
    using System.Collections;
    using System.Xml;
    using ZalriLio.Util;

    internal abstract class AbstractDatabaseObject : IDatabaseObjectWrapper, IEngineEntity, IXmlSpitter
    {
        protected const string ELEMENT_DATABASEOBJECTWRAPPER = "DatabaseObjectWrapper";
        protected const string ELEMENT_DEPENDENCYVIEWERID = "DependencyViewerID";
        protected const string ELEMENT_HASSYSOBJECTID = "HasSysObjectID";
        protected const string ELEMENT_SYSOBJECTID = "SysObjectID";
        protected const string ELEMENT_SHORTNAME = "ShortName";
        protected const string ELEMENT_HASOWNER = "HasOwner";
        protected const string ELEMENT_OWNER = "Owner";
        protected const string ELEMENT_HASQUALIFIEDNAME = "HasQualifiedName";
        protected const string ELEMENT_OBJECTTYPE = "ObjectType";
        protected const string ELEMENT_ISSELECTED = "IsSelected";

        private IDatabase   m_Database;
        private long        m_DependencyViewerID;
        private readonly Dependencies m_Incoming;
        private readonly Dependencies m_Outgoing;

        #region Constructors
        /// <summary>
        /// This constructor leaves the ID at 0 and the database null. Subclasses set them later
        /// through SetDependencyViewerID and SetDatabase.
        /// </summary>
        internal AbstractDatabaseObject()
        {
            m_Incoming = new Dependencies(this, DependencyType.Incoming);
            m_Outgoing = new Dependencies(this, DependencyType.Outgoing);
        }

        internal AbstractDatabaseObject(IDatabase database) : this()
        {
            // A fresh ID comes from UniqueIDManager. SetDependencyViewerID instead registers an ID
            // that is given to it.
            m_DependencyViewerID = UniqueIDManager.NextID();
            m_Database = database;
        } 
        #endregion Constructors

        #region IDatabaseObjectWrapper Members
        public virtual long DependencyViewerID
        {
            get { return m_DependencyViewerID; }
        }

        public virtual IDatabase Database
        {
            get { return m_Database; }
        }

        public abstract bool HasSysObjectID { get; }

        public abstract int SysObjectID { get; }

        public virtual string OwnerQualifiedName
        {
            get
            {
                // The owner is passed only when HasOwner is true, so subclasses without an owner
                // never have Owner read here. Server and database are left null, so only owner and
                // short name can appear.
                DatabaseObjectName dbName = new DatabaseObjectName(null, null, HasOwner ? Owner : null, ShortName);
                return dbName.ToString();
            }
        }

        public virtual string DatabaseQualifiedName
        {
            get
            {
                DatabaseObjectName dbName = new DatabaseObjectName(null, DatabaseName, HasOwner ? Owner : null, ShortName);
                return dbName.ToString();
            }
        }

        public virtual string ServerQualifiedName
        {
            get
            {
                return new DatabaseObjectName(ServerName, DatabaseName, HasOwner ? Owner : null, ShortName).ToString();
            }
        }

        public string ServerName
        {
            get
            {
                // When a database is set, it wins over QualifiedName. With neither, the result is
                // null.
                if (m_Database != null)
                    return m_Database.ConnectionProperties.Server;
                else
                {
                    DatabaseObjectName qn = this.QualifiedName;
                    return qn != null ? qn.Server : null;
                }
            }
        }

        public string DatabaseName
        {
            get
            {
                if (m_Database != null)
                    return m_Database.Name;
                else
                {
                    DatabaseObjectName qn = this.QualifiedName;
                    return qn != null ? qn.Database : null;
                }
            }
        }

        public abstract string ShortName { get; }

        public abstract DatabaseObjectName QualifiedName { get; }

        public abstract string Owner { get; }

        public abstract ISqlCompareDatabaseObjectAdapter Object { get; }

        public virtual bool IsSystemObject
        {
            get
            {
                ISqlCompareDatabaseObjectAdapter obj = this.Object;
                // An object without an adapter counts as non-system.
                return obj != null ? obj.IsSystemObject : false;
            }
        }

        public abstract bool HasOwner { get; }

        public virtual DependencyViewerObjectType ObjectType
        {
            get { return this.Object.ObjectType; }
        }

        public virtual string ObjectTypeString
        {
            get { return ObjectTypeHelper.GetI18nTypeString(this.ObjectType); }
        }

        public abstract bool IsUnresolvedReference { get; }

        public virtual Dependencies IncomingDependencies
        {
            get { return m_Incoming; }
        }

        public virtual Dependencies OutgoingDependencies
        {
            get { return m_Outgoing; }
        }

        public virtual bool IsSelected
        {
            get;
            set;
        }

        public virtual void ToXml(XmlWriter writer)
        {
            // Each optional element is preceded by its Has... flag, so the flag always tells
            // whether the element follows. Booleans are written as "True" or "False".
            writer.WriteStartElement(ELEMENT_DATABASEOBJECTWRAPPER);

            writer.WriteElementString(ELEMENT_DEPENDENCYVIEWERID, this.DependencyViewerID.ToString());
            writer.WriteElementString(ELEMENT_HASSYSOBJECTID, this.HasSysObjectID.ToString());
            if (this.HasSysObjectID)
                writer.WriteElementString(ELEMENT_SYSOBJECTID, this.SysObjectID.ToString());
            ISqlCompareDatabaseObjectAdapter obj = this.Object;
            // For an index, the short name alone does not identify it. The written value is the
            // fully qualified name of the view or table, a CR LF line break, and then the index
            // name.
            if (obj is IndexDatabaseObjectAdapter)
            {
                writer.WriteElementString(ELEMENT_SHORTNAME, string.Format("{0}\r\n{1}", (obj as IndexDatabaseObjectAdapter).ViewOrTable.FullyQualifiedName, this.ShortName));
            }
            else
            {
                writer.WriteElementString(ELEMENT_SHORTNAME, this.ShortName);
            }
            writer.WriteElementString(ELEMENT_HASOWNER, this.HasOwner.ToString());
            if (this.HasOwner)
                writer.WriteElementString(ELEMENT_OWNER, this.Owner);

            DatabaseObjectName qn = this.QualifiedName;
            writer.WriteElementString(ELEMENT_HASQUALIFIEDNAME, (qn != null).ToString());
            if (qn != null)
                ((IXmlSpitter)qn).ToXml(writer);

            writer.WriteElementString(ELEMENT_OBJECTTYPE, this.ObjectType.ToString());
            writer.WriteElementString(ELEMENT_ISSELECTED, this.IsSelected.ToString());

            writer.WriteEndElement();
        }

        public virtual string ToXml()
        {
            return XmlSpitterHelper.ToXml(this);
        }

        public override string ToString()
        {
            DatabaseObjectName qn = this.QualifiedName;
            // With no qualified name, the name is built from the owning database. Unlike
            // ServerName, this reads the server from Database.Server.Name, not from the connection
            // properties. Case sensitivity is true only when the database reports TriState.True;
            // False and any other value give false.
            if (qn == null)
                return new DatabaseObjectName(
                    m_Database == null ? null : m_Database.Server.Name, 
                    m_Database == null ? null : m_Database.Name,
                    this.HasOwner ? this.Owner : null,
                    this.ShortName,
                    (m_Database != null && m_Database.IsCaseSensitive == TriState.True)).ToString();
            else
                return qn.ToString();
        }
        #endregion IDatabaseObjectWrapper Members

        protected virtual void SetDependencyViewerID(long id)
        {
            m_DependencyViewerID = id;
            // The given ID is recorded with UniqueIDManager as used, in addition to being stored.
            UniqueIDManager.RegisterUsedID(id);
        }

        protected virtual void SetDatabase(IDatabase database)
        {
            m_Database = database;
        }

        internal virtual void ClearDependencies()
        {
            // The loop runs over a copy because its body removes items from m_Incoming itself.
            // Each incoming dependency is also removed from its source's outgoing collection, so
            // neither end keeps a reference.
            foreach (IDependency d in new ArrayList(m_Incoming))
            {
                d.Source.OutgoingDependencies.Remove(d);
                m_Incoming.Remove(d);
            }
            // The same applies in the other direction: each outgoing dependency is removed from
            // its target's incoming collection and from m_Outgoing.
            foreach (IDependency d in new ArrayList(m_Outgoing))
            {
                d.Target.IncomingDependencies.Remove(d);
                m_Outgoing.Remove(d);
            }
        }
    }
}
