/*
 * Wraps one SQL Compare database object for the dependency viewer, either from an adapter handed
 * in directly or by reading a saved wrapper element from XML and finding the matching object in a
 * loaded SQL Compare Database. The XML constructor reads its elements in a fixed order and picks a
 * lookup per object type. Each lookup stores the adapter it finds in m_DatabaseObject, which most
 * properties then forward to. Several resolve helpers return early once that field is set, so
 * calling them one after another gives a first-match-wins search across collections. A lookup that
 * finds nothing raises ReallyBadException, and a type that cannot be loaded raises
 * ObjectLoadException only after its remaining elements are read.
 */
using System;
using System.Xml;
using System.Resources;

using ZalriLio.SQLCompare.Engine;
using Index = ZalriLio.SQLCompare.Engine.Index;
using ZalriLio.Shared.ComparisonInterfaces.TSql;
using ZalriLio.Shared.ComparisonInterfaces;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class DefaultDatabaseObject : AbstractDatabaseObject
	{
		/// <summary>
		/// Holds the resolved adapter. After the XML constructor returns it is non-null, because
		/// every path that leaves it null throws.
		/// </summary>
		private ISqlCompareDatabaseObjectAdapter m_DatabaseObject;

        /// <summary>
        /// QualifiedName is built only when the adapter reports an owner; otherwise it stays at its
        /// default. Case sensitivity counts only TriState.True as sensitive, so any other value
        /// gives a case-insensitive name.
        /// </summary>
        internal DefaultDatabaseObject(IDatabase database, ISqlCompareDatabaseObjectAdapter databaseObject)
            : base(database)
        {
            m_DatabaseObject = databaseObject;
            if (databaseObject.HasOwner)
            {
                // Owner and ShortName read through m_DatabaseObject, so the field must be assigned
                // before this line.
                QualifiedName = new DatabaseObjectName(database.ConnectionProperties.Server, database.Name, Owner, ShortName, database.IsCaseSensitive == TriState.True);
            }
        }

        /// <summary>
        /// The reader must sit on the wrapper start element. Elements are read strictly in order:
        /// id, sysobject-id flag with its optional value, short name, owner flag with its optional
        /// owner, qualified-name flag with its optional name, object type, then the selected flag.
        /// Changing this order breaks loading of existing files.
        /// </summary>
        internal DefaultDatabaseObject(DefaultDatabase database, Database sqlCompareDB, XmlReader reader)
		{
            SetDatabase(database);
            reader.ReadStartElement(ELEMENT_DATABASEOBJECTWRAPPER);
            SetDependencyViewerID(long.Parse(reader.ReadElementString(ELEMENT_DEPENDENCYVIEWERID)));
            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASSYSOBJECTID)))
            {
                // Only used for older depend files - we don't use sys objects ids anymore
                reader.ReadElementString(ELEMENT_SYSOBJECTID);
            }
			string shortName = reader.ReadElementString(ELEMENT_SHORTNAME);
            // Stays null when the file has no owner element. The owner-based lookups below then
            // receive null, and the collection scan matches only objects whose Owner is also null.
            string owner = null;
            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASOWNER)))
            {
                owner = reader.ReadElementString(ELEMENT_OWNER);
            }

            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASQUALIFIEDNAME)))
            {
                // The reader is handed over at this exact point in the element sequence.
                QualifiedName = new DatabaseObjectName(reader);
            }

            // Enum.Parse throws ArgumentException if the stored text is not a member name of
            // DependencyViewerObjectType.
            DependencyViewerObjectType objectType = (DependencyViewerObjectType) Enum.Parse(typeof(DependencyViewerObjectType), reader.ReadElementString(ELEMENT_OBJECTTYPE));
            // Defers the failure for unsupported types until the rest of the wrapper element has
            // been read.
            bool invalid = false;

            // Collections with an owner/name indexer are looked up directly. The others are
            // scanned by ResolveObjectInNonIndexedCollection. FullTextStoplists and Users are
            // indexed by name alone, so the owner is ignored for them.
            switch (objectType)
			{
				// These types cannot be reloaded as standalone objects, so they are flagged rather
				// than resolved.
				case DependencyViewerObjectType.Unknown:
				case DependencyViewerObjectType.None:
                case DependencyViewerObjectType.Field:
					invalid = true;
					break;

				case DependencyViewerObjectType.Table:
                    m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.Tables[owner, shortName]);
					break;
				case DependencyViewerObjectType.StoredProcedure:
                    m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.StoredProcedures[owner, shortName]);
					break;
				case DependencyViewerObjectType.View:
                    m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.Views[owner, shortName]);
					break;
				case DependencyViewerObjectType.Default:
                    m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.Defaults[owner, shortName]);
					break;
				case DependencyViewerObjectType.FullTextCatalog:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.FullTextCatalogs, owner, shortName);
					break;
				case DependencyViewerObjectType.FullTextStoplist:
					m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.FullTextStoplists[shortName]);
					break;
				case DependencyViewerObjectType.Function:
					m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.Functions[owner, shortName]);
					break;
				case DependencyViewerObjectType.Role:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.Roles, owner, shortName);
					break;
				case DependencyViewerObjectType.Rule:
					m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.Rules[owner, shortName]);
					break;
				case DependencyViewerObjectType.User:
					m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.Users[shortName]);
					break;
				case DependencyViewerObjectType.UserDefinedType:
					m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.UserDefinedTypes[owner, shortName]);
					break;
				case DependencyViewerObjectType.Trigger:
                    // Tables are searched before views. ResolveTrigger returns at once if the
                    // field is already set, so a table trigger wins over a view trigger with the
                    // same owner and name.
                    ResolveTrigger(sqlCompareDB.Tables, owner, shortName);
                    ResolveTrigger(sqlCompareDB.Views, owner, shortName);
					break;
				case DependencyViewerObjectType.DdlTrigger:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.DdlTriggers, owner, shortName);
					break;
                case DependencyViewerObjectType.Assembly:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.Assemblies, owner, shortName);
					break;
				case DependencyViewerObjectType.Synonym:
					m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.Synonyms[owner, shortName]);
					break;
                case DependencyViewerObjectType.XmlSchemaCollection:
                    m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.XmlSchemaCollections[owner, shortName]);
					break;
				case DependencyViewerObjectType.MessageType:
					ResolveObjectInNonIndexedCollection(sqlCompareDB.MessageTypes, owner, shortName);
					break;
				case DependencyViewerObjectType.Contract:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.Contracts, owner, shortName);
					break;
				case DependencyViewerObjectType.Queue:
					m_DatabaseObject = new StandardDatabaseObjectAdapter(sqlCompareDB.Queues[owner, shortName]);
					break;
                case DependencyViewerObjectType.Service:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.Services, owner, shortName);
					break;
				case DependencyViewerObjectType.Route:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.Routes, owner, shortName);
					break;
                case DependencyViewerObjectType.EventNotification:
                    ResolveEventNotification(sqlCompareDB, owner, shortName);
					break;
				case DependencyViewerObjectType.PartitionScheme:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.PartitionSchemes, owner, shortName);
					break;
				case DependencyViewerObjectType.PartitionFunction:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.PartitionFunctions, owner, shortName);
					break;
                case DependencyViewerObjectType.Index:
                    // shortName here holds the parent's fully qualified name and the index name
                    // joined by a delimiter. This case throws its own message instead of reaching
                    // the general failure check below.
                    ResolveIndex(sqlCompareDB.Tables, shortName);
                    ResolveIndex(sqlCompareDB.Views, shortName);
                    if ( m_DatabaseObject == null )
                    {
                        throw new ReallyBadException("Cannot resolve index on load: " + shortName);
                    }
                    break;
                case DependencyViewerObjectType.Schema:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.Schemas, owner, shortName);
                    break;
                case DependencyViewerObjectType.ServiceBinding:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.ServiceBindings, owner, shortName);
                    break;
                case DependencyViewerObjectType.Certificate:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.Certificates, owner, shortName);
                    break;
                case DependencyViewerObjectType.SymmetricKey:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.SymmetricKeys, owner, shortName);
                    break;
                case DependencyViewerObjectType.AsymmetricKey:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.AsymmetricKeys, owner, shortName);
                    break;

                case DependencyViewerObjectType.FileGroup:
                    // File groups come from the DefaultDatabase wrapper, not from the SQL Compare
                    // database.
                    m_DatabaseObject = new FileGroupObjectAdapter(database.FileGroups[shortName]);
                    break;

                case DependencyViewerObjectType.ForeignKey:
			        // Foreign keys are found by name alone across all tables. The break exits the
			        // loop at the first table that has a key with that name.
			        foreach (Table table in sqlCompareDB.Tables)
			        {
			            ForeignKey foreignKey = table.ForeignKeys[shortName];
                        if ( foreignKey != null )
                        {
                            m_DatabaseObject = new ForeignKeyObjectAdapter(foreignKey);
                            break;
                        }
			        }
                    break;
                case DependencyViewerObjectType.CheckConstraint:
			        // Check constraints are searched in tables first and then in the table types
			        // of user-defined types.
			        foreach (Table table in sqlCompareDB.Tables)
			        {
			            CheckConstraint checkConstraint = table.CheckConstraints[shortName];
                        if ( checkConstraint != null )
                        {
                            m_DatabaseObject = new CheckConstraintObjectAdapter(checkConstraint);
                            break;
                        }
			        }
                    foreach (UserDefinedType udt in sqlCompareDB.UserDefinedTypes)
			        {
			            // Only user-defined types that have a TypeTable can carry check
			            // constraints; the rest are skipped.
			            if ( udt.TypeTable != null )
			            {
			                CheckConstraint checkConstraint = udt.TypeTable.CheckConstraints[shortName];
                            if ( checkConstraint != null )
                            {
                                m_DatabaseObject = new CheckConstraintObjectAdapter(checkConstraint);
                                break;
                            }
			            }
			        }
			        break;
                case DependencyViewerObjectType.Sequence:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.Sequences, owner, shortName);
			        break;
                case DependencyViewerObjectType.SearchPropertyList:
                    ResolveObjectInNonIndexedCollection(sqlCompareDB.SearchPropertyLists, owner, shortName);
                    break;

				default:
                    // Reached only for enum values with no case above. The message gets the type,
                    // the owner or a localized no-owner text, and the name.
                    throw new ReallyBadException(string.Format(s_Resources.GetString(ERR_UNKNOWNOBJECTTYPE), objectType, owner == null ? s_Resources.GetString(OWNER_NONE) : owner, shortName));
			}

            // Unsupported types skip this check because they never set m_DatabaseObject.
            if ( !invalid && m_DatabaseObject == null )
            {
                throw new ReallyBadException(string.Format(s_Resources.GetString(ERR_FAILEDRESOLUTION), ObjectTypeHelper.GetI18nTypeString(objectType), owner == null ? s_Resources.GetString(OWNER_NONE) : owner, shortName));
            }

            //selected flag
            IsSelected = Boolean.Parse(reader.ReadElementString(ELEMENT_ISSELECTED));
            // Consuming the end element on the invalid path too leaves the reader after this
            // wrapper when ObjectLoadException is thrown.
            reader.ReadEndElement();

            if (invalid)
            {
                throw new ObjectLoadException(string.Format(s_Resources.GetString(ERR_INVALIDOBJECTTYPE), ObjectTypeHelper.GetI18nTypeString(objectType), owner == null ? s_Resources.GetString(OWNER_NONE) : owner, shortName));
            }

			// Add the wrapper to the database
			database.WrapperFactory.RegisterObjectWrapper(this);
		}

        #region Resources

		/// <summary>
		/// Keys the resource lookup to this type. The constants below are resource names for
		/// localized format strings.
		/// </summary>
		private static readonly ResourceManager s_Resources = new ResourceManager(typeof(DefaultDatabaseObject));
        const string ERR_INVALIDOBJECTTYPE = "ERR_INVALIDOBJECTTYPE";
		const string ERR_UNKNOWNOBJECTTYPE = "ERR_UNKNOWNOBJECTTYPE";
		const string ERR_FAILEDRESOLUTION = "ERR_FAILEDRESOLUTION";
		const string ERR_CANNOTFINDINDEX = "ERR_CANNOTFINDINDEX";
        const string OWNER_NONE = "OWNER_NONE";
        #endregion

        #region IDatabaseObjectWrapper implementation

		public override bool HasSysObjectID
		{
            get
            {
                // Comes from the live adapter. Any sysobject id stored in an older file is read
                // and discarded by the constructor.
                return m_DatabaseObject.IsSysObjectsIdentifiable;
            }
		}

		public override int SysObjectID
		{
            get
            {
                return m_DatabaseObject.SysObjectsID;
            }
		}

        public override string ShortName
        {
            get
            {
                return m_DatabaseObject.Name;
            }
        }

        /// <summary>
        /// Set only in the constructors. It remains unset when a live object has no owner or when
        /// the file had no qualified-name element.
        /// </summary>
        public override DatabaseObjectName QualifiedName
        {
            get;
        }

        public override string Owner
		{
            get
            {
                return m_DatabaseObject.Owner;
            }
		}

		public override bool HasOwner
		{
            get
            {
                return m_DatabaseObject.HasOwner;
            }
		}

        public override ISqlCompareDatabaseObjectAdapter Object
        {
            get
            {
                return m_DatabaseObject;
            }
        }

        public override bool IsUnresolvedReference
        {
            get
            {
                // Constant, because a wrapper of this class is always built around a resolved
                // object.
                return false;
            }
        }

        /// <summary>
        /// Linear scan that compares Owner and Name with C# string equality, which is ordinal and
        /// case-sensitive whatever the database collation. Unlike the trigger and index helpers, it
        /// does not check whether the field is already set. A miss leaves the field untouched,
        /// which is what ResolveEventNotification relies on.
        /// </summary>
        private void ResolveObjectInNonIndexedCollection<T>(IDatabaseObjects<T> objects, string owner, string shortName) 
            where T : IDatabaseObject
        {
            foreach (T databaseObject in objects)
            {
                IDatabaseObject obj = (IDatabaseObject) databaseObject;
                if (obj.Owner == owner && obj.Name == shortName)
                {
                    m_DatabaseObject = new StandardDatabaseObjectAdapter(obj);
                    break;
                }
            }
        }

		private void ResolveIndex<T>(IDatabaseObjects<T> tablesOrViews, string name)
            where T : ViewTableSuperClass
		{
			// Lets the views call return at once when the tables call has already found the index.
			if (m_DatabaseObject != null)
			{
				return;
			}

			string[] split = new string[2];
			// Example: "T1\r\nIX1" gives splitPos 2, so split[0] is "T1" and split[1] is
			// Substring(4), which is "IX1".
			int splitPos = name.IndexOf("\r\n");
            if (splitPos < 0) // backwards compatible with older 1 char delimiters
            {
                // Older files use a single pipe, as in "T1|IX1": split[1] is Substring(3), which
                // is "IX1". For "T1|" the guard yields an empty index name instead of calling
                // Substring past the end.
                splitPos = name.IndexOf('|');
                if (splitPos < 0)
                {
                    // Thrown when neither delimiter is present, because then the parent and index
                    // names cannot be separated.
                    throw new ObjectLoadException(string.Format(s_Resources.GetString(ERR_CANNOTFINDINDEX), name));
                }
                split[0]= splitPos == 0 ? "" : name.Substring(0, splitPos);
                split[1]= splitPos >= name.Length - 1 ? "" : name.Substring(splitPos + 1);
            }
            else
            {
                split[0] = splitPos == 0 ? "" : name.Substring(0, splitPos);
                split[1] = splitPos >= name.Length - 2 ? "" : name.Substring(splitPos + 2);
            }

            ViewTableSuperClass tableOrView = null;
            foreach (T candidate in tablesOrViews)
			{
			    // Exact ordinal match against the parent's fully qualified name.
			    if (candidate.FullyQualifiedName == split[0])
			    {
			        tableOrView = candidate;
			        break;
			    }
			}

			if (tableOrView == null)
			{
				// Returning without setting the field lets the next collection be tried; the
				// constructor throws if both miss.
				return;
			}

			Index index = tableOrView.Indexes[split[1]];
        	// A full-text key index is not found through Indexes on a table, so it is tried as a
        	// fallback and kept only if its name matches.
        	if (index == null && tableOrView is Table)
        	{
        		index = (tableOrView as Table).KeyIndexForFullTextIndex;
        		if (index.Name != split[1])
        		{
        			index = null;
        		}
        	}
			if (index != null)
			{
                m_DatabaseObject = new IndexDatabaseObjectAdapter(tableOrView, index);
			}
		}

		/// <summary>
		/// Looks up the trigger by owner and name on each table or view in turn; the first parent
		/// that has it wins.
		/// </summary>
		private void ResolveTrigger<T>(IDatabaseObjects<T> tablesOrViews, string owner, string name) 
            where T : ViewTableSuperClass
		{
			if (m_DatabaseObject != null)
			{
				return;
			}

			foreach (T tableOrView in tablesOrViews)
			{
			    Trigger trigger = tableOrView.Triggers[owner, name];
				if (trigger != null)
				{
                    m_DatabaseObject = new StandardDatabaseObjectAdapter(trigger);
					break;
				}
			}
		}
        
        /// <summary>
        /// Database-level event notifications are tried first, then those on each queue, then those
        /// on each service. Each later stage runs only while the field is still null.
        /// </summary>
        private void ResolveEventNotification(Database sqlCompareDB, string owner, string shortName)
        {
            ResolveObjectInNonIndexedCollection(sqlCompareDB.EventNotifications, owner, shortName);
            if (m_DatabaseObject == null)
            {
                foreach (Queue q in sqlCompareDB.Queues)
                {
                    ResolveObjectInNonIndexedCollection(q.EventNotifications, owner, shortName);
                    if (m_DatabaseObject != null)
                    {
                        break;
                    }
                }
                if (m_DatabaseObject == null)
                {
                    // not resolved, look at services
                    foreach (Service s in sqlCompareDB.Services)
                    {
                        ResolveObjectInNonIndexedCollection(s.EventNotifications, owner, shortName);
                        if (m_DatabaseObject != null)
                        {
                            break;
                        }
                    }
                }
            }
        }
        #endregion

	}
}
