using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    public interface IDatabaseObjectWrapper : 
        IEngineEntity,
        IXmlSpitter
    {
        /// <summary>
        /// Database to which this object belongs.
        /// </summary>
        IDatabase Database { get; }
        /// <summary>
        /// True if this instance contains a sysobjects ID number (id number in sysobjects).
        /// False otherwise.
        /// </summary>
        bool HasSysObjectID { get; }
        /// <summary>
        /// ID of this object in the SQL server sysobjects table
        /// </summary>
        int SysObjectID { get; }        
        /// <summary>
        /// Non-qualified name of this object.
        /// </summary>
        string ShortName { get; }
        /// <summary>
        /// Qualified name containing owner and name (in the form Owner.Name)
        /// </summary>
        string OwnerQualifiedName { get; }
        /// <summary>
        /// Qualified name containing database and object name (in the form 
        /// Database.Name).  
        /// </summary>
        string DatabaseQualifiedName { get; }
        /// <summary>
        /// Qualified name containing server and object name (in the form 
        /// ServerName.DatabaseName.Name).  
        /// </summary>
        string ServerQualifiedName { get; }
        /// <summary>
        /// Fully qualified name containing server, database, owner and name (in the form 
        /// ServerName.DatabaseName.Owner.Name).  
        /// </summary>
        DatabaseObjectName QualifiedName { get; }
        /// <summary>
        /// Owner of the object. May be an empty string, if the owner is "dbo", as is usually the case in SQL7
        /// </summary>
        string Owner { get; }
        /// <summary>
        /// True if HasOwner is true and Owner is not an empty string.
        /// </summary>
        bool HasOwner { get; }
        /// <summary>
        /// Name of the SQL server instance to which the database belongs
        /// </summary>
        string ServerName { get; }
        /// <summary>
        /// Name of the database to which the object belongs
        /// </summary>
        string DatabaseName { get; }
        /// <summary>
        /// May be Unknown or None before the object has been categorised.
        /// </summary>
        DependencyViewerObjectType ObjectType { get; }
        /// <summary>
        /// True if the object is a system object on SQL Server.
        /// </summary>
        bool IsSystemObject { get; }
        /// <summary>
        /// Object as obtained from SQL Compare.
        /// </summary>
        ISqlCompareDatabaseObjectAdapter Object { get; }
        /// <summary>
        /// String representing the type of this database object
        /// </summary>
        string ObjectTypeString { get; }
        /// <summary>
        /// True if the object this object is a reference to has been obtained, false
        /// otherwise.  Objects for which DogBlock hasn't 
        /// obtained information from the metadata are automatically
        /// set as unresolved references, however, many types of 
        /// dependencies will never resolve as an object of a 
        /// given type.
        /// </summary>
        bool IsUnresolvedReference { get; }
        
        
        /// <summary>
        /// Dependencies whose Target is this object; the reporter lists their Sources under UsedBy.
        /// </summary>
        Dependencies IncomingDependencies { get; }
        /// <summary>
        /// Dependencies whose Source is this object; the reporter lists their Targets under Uses.
        /// </summary>
        Dependencies OutgoingDependencies { get; }

        /// <summary>
        /// True if the object is selected, false otherwise.  Default is false.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
