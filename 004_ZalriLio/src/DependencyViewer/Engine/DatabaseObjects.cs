/*
 * Indexes every wrapped object of one database in several ways at once: by system object id, by
 * owner and name and then type, by type, by dependency-viewer id, and in one flat list. AddObject
 * and RemoveObject keep these indexes in step under a single lock, and the indexers and Contains
 * methods read from them. The XML constructor and ToXml round-trip the objects and their outgoing
 * dependencies. Dependencies loaded from XML are held unresolved until FixupDependencies links
 * them, so it must run after the objects they name are loaded.
 */
using System;
using System.Collections;
using System.Resources;
using System.Xml;
using System.ComponentModel;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Util;
using System.Linq;

namespace ZalriLio.DependencyViewer.Engine
{
	/// <summary>
	/// A (thread safe) collection that holds all the database objects for a given
	/// database.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]

	public class DatabaseObjects : IDatabaseObjectWrapperRetriever, IDependencyFixer, IDependencyViewerCollection, IXmlSpitter
	{
		/// <summary>
		/// Guards every index below; SyncRoot hands out this same object.
		/// </summary>
		protected readonly object m_Lock = new object();

		protected IDictionary m_ByDependencyViewerID;
		/// <summary>
		/// Maps "[owner].[name]" to an inner dictionary from object type to wrapper, so one name
		/// can hold objects of different types but only one object of each type.
		/// </summary>
		protected IDictionary m_ByOwnerAndName;
		protected IDictionary m_BySysObjectsId;
		protected IDictionary m_ByType;
		protected IList m_Everything;
		protected IDatabase m_Owner;
		/// <summary>
		/// Null unless this collection was loaded from XML; FixupDependencies sets it back to null
		/// once it has used it.
		/// </summary>
		protected IList m_UnfixedUpDependencies;

		//---------------------------------------------------------------------------------
		[DoNotCaptureVariables]
		internal DatabaseObjects(IDatabase owner)
		{
			m_Owner = owner;
			m_Everything = new ArrayList();
			m_BySysObjectsId = new Hashtable();
			m_ByType = new Hashtable();
			m_ByDependencyViewerID = new Hashtable();

			var props = m_Owner.ConnectionProperties;

			// Any value other than TriState.True counts as case-insensitive, so "[dbo].[Orders]"
			// and "[DBO].[orders]" land on the same key.
			m_ByOwnerAndName = owner.IsCaseSensitive == TriState.True ? new Hashtable() : new Hashtable(System.StringComparer.InvariantCultureIgnoreCase);
		}

		//---------------------------------------------------------------------------------
		internal DatabaseObjects(DefaultDatabase owner, SQLCompare.Engine.Database sqlCompareDB, XmlReader reader)
			: this(owner)
		{
			const string ELEMENT_DATABASEOBJECTS = "DatabaseObjects";
			const string ELEMENT_ALLOBJECTS = "AllObjects";
			const string ELEMENT_COUNT = "Count";
			const string ELEMENT_ALLDEPENDENCIES = "AllDependencies";
			const string ELEMENT_OBJECTDEPENDENCIES = "ObjectDependencies";

			reader.ReadStartElement(ELEMENT_DATABASEOBJECTS);
			reader.ReadStartElement(ELEMENT_ALLOBJECTS);

			int i;
			// The count is read before the objects. An object that fails with ObjectLoadException
			// is reported to the owner's message list as a non-critical error and left out, and
			// the loop moves on to the next one.
			int count = int.Parse(reader.ReadElementString(ELEMENT_COUNT));
			for (i = 0; i < count; i++)
			{
				try
				{
					AddObject(new DefaultDatabaseObject(owner, sqlCompareDB, reader));
				}
				catch (ObjectLoadException e)
				{
					owner.Owner.Messages.AddMessage(new Message(MessageCategory.ObjectLoading, MessageSeverity.NonCriticalError, e.Message, null, e));
				}
			}
			reader.ReadEndElement(); // AllObjects
			reader.ReadStartElement(ELEMENT_ALLDEPENDENCIES);

			// At this stage dependencies carry only source and target ids. They are kept here
			// until FixupDependencies looks those ids up.
			m_UnfixedUpDependencies = new ArrayList();

			// One ObjectDependencies group follows for each object, each with its own count; ToXml
			// writes exactly this shape.
			int objectCount = int.Parse(reader.ReadElementString(ELEMENT_COUNT));
			for (int j = 0; j < objectCount; j++)
			{
				reader.ReadStartElement(ELEMENT_OBJECTDEPENDENCIES);
				int depCount = int.Parse(reader.ReadElementString(ELEMENT_COUNT));
				for (int k = 0; k < depCount; k++)
				{
					m_UnfixedUpDependencies.Add(new DefaultDependency(owner, reader));
				}
				reader.ReadEndElement(); // ObjectDependencies
			}
			reader.ReadEndElement(); // AllDependencies

			reader.ReadEndElement(); // DatabaseObjects
		}

		internal IDatabaseObjectWrapper this[int sysObjectsID]
		{
			get
			{
				lock(m_Lock)
					return m_BySysObjectsId[sysObjectsID] as IDatabaseObjectWrapper;
			}
		}

		public DatabaseObjects this[string name]
		{
			get
			{
				if (name == null)
					throw new ArgumentNullException("name");

				lock(m_Lock)
				{
					// The result is a new, separate collection for the same database holding only
					// the matches, so adding to it leaves this one unchanged.
					var result = new DatabaseObjects(m_Owner);
					bool cs = (m_Owner.IsCaseSensitive == TriState.True);

					// Lowercasing both sides gives case-insensitive matching: "orders" matches
					// objects whose short name is "Orders" under any owner.
					if (!cs)
						name = name.ToLower();

					foreach (IDatabaseObjectWrapper obj in m_Everything)
					{
						if ((cs && obj.ShortName == name) || (!cs && obj.ShortName.ToLower() == name))
							result.AddObject(obj);
					}

					return result;
				}
			}
		}

		public IDatabaseObjectWrapper this[DependencyViewerObjectType type, string owner, string name]
		{
			get
			{
				lock(m_Lock)
				{
					var objectsByType = m_ByOwnerAndName[CreateHashKey(owner, name)] as IDictionary;
					// Null when no object has that owner and name, or when none of them has that
					// type.
					return objectsByType == null ? null : objectsByType[type] as IDatabaseObjectWrapper;
				}
			}
		}

		public IList this[string owner, string name]
		{
			get
			{
				lock(m_Lock)
				{
					var objectsByType = m_ByOwnerAndName[CreateHashKey(owner, name)] as IDictionary;
					// Returns a copy holding one wrapper for each type found under the name, or an
					// empty list.
					return objectsByType == null ? new ArrayList() : new ArrayList(objectsByType.Values);
				}
			}
		}

		public IList this[DependencyViewerObjectType type]
		{
			get
			{
				lock(m_Lock)
				{
					// Returns the stored per-type list itself rather than a copy, so callers see
					// later additions; a fresh empty list when the type has none.
					var res = m_ByType[type] as IList;

					if (res == null)
						res = new ArrayList();

					return res;
				}
			}
		}

		public IList this[DependencyViewerObjectType type, string name]
		{
			get
			{
				if (name == null)
					throw new ArgumentNullException("name");

				var result = new ArrayList();

				// This indexer takes the lock itself, so the filter below runs over its private
				// result without locking.
				var objectsByName = this[name];

				foreach (IDatabaseObjectWrapper obj in objectsByName)
				{
					if (obj.ObjectType == type)
						result.Add(obj);
				}

				return result;
			}
		}

		//---------------------------------------------------------------------------------
		public IDatabaseObjectWrapper GetObjectByDependencyViewerID(long id)
		{
			lock(m_Lock)
				return m_ByDependencyViewerID[id] as IDatabaseObjectWrapper;
		}

		//---------------------------------------------------------------------------------
		public void FixupDependencies()
		{
			// There is nothing to do unless this collection was loaded from XML, and a second call
			// returns here because the list is cleared at the end.
			if (m_UnfixedUpDependencies == null)
				return;

			var dve = (m_Owner as DefaultDatabase).Owner;
			var df = (m_Owner as DefaultDatabase).DependencyFactory;

			foreach (DefaultDependency d in m_UnfixedUpDependencies)
			{
				// Both ends are looked up by id through the database's owner rather than this
				// collection. The linked dependency is then registered with the database's
				// dependency factory.
				d.SetSource(dve.GetObjectByDependencyViewerID(d.SourceDependencyViewerID));
				d.SetTarget(dve.GetObjectByDependencyViewerID(d.TargetDependencyViewerID));
				df.RegisterDependency(d);
			}

			m_UnfixedUpDependencies = null; // Will get GC'ed now...
		}

		#region ICollection Members

		//---------------------------------------------------------------------------------
		public void CopyTo(Array array, int index)
		{
			lock(m_Lock)
				m_Everything.CopyTo(array, index);
		}

		//---------------------------------------------------------------------------------
		public int Count
		{
			get
			{
				lock(m_Lock)
					return m_Everything.Count;
			}
		}

		//---------------------------------------------------------------------------------
		public object SyncRoot => m_Lock;

		//---------------------------------------------------------------------------------
		public bool IsSynchronized => true;

		//---------------------------------------------------------------------------------
		public IEnumerator GetEnumerator()
		{
			lock(m_Lock)
				return m_Everything.GetEnumerator();
		}

		#endregion

		#region IXmlSpitter Members
		private static readonly ResourceManager s_Resources = new ResourceManager(typeof(DatabaseObjects));

		private const string ERR_RETRIEVINGDATABASEOBJECTS = "ERR_RETRIEVINGDATABASEOBJECTS";

		private const string ELEMENT_DATABASEOBJECTS = "DatabaseObjects";
		private const string ELEMENT_ALLOBJECTS = "AllObjects";
		private const string ELEMENT_COUNT = "Count";
		private const string ELEMENT_ALLDEPENDENCIES = "AllDependencies";
		private const string ELEMENT_OBJECTDEPENDENCIES = "ObjectDependencies";

		public void ToXml(XmlWriter writer)
		{
			writer.WriteStartElement(ELEMENT_DATABASEOBJECTS);
			writer.WriteStartElement(ELEMENT_ALLOBJECTS);
			// Writes the shape the XML constructor reads: an object count and the objects, then
			// the same count again, followed by one ObjectDependencies group per object listing
			// its outgoing dependencies.
			writer.WriteElementString(ELEMENT_COUNT, m_Everything.Count.ToString());
			foreach (IDatabaseObjectWrapper wrapper in m_Everything)
			{
				wrapper.ToXml(writer);
			}
			writer.WriteEndElement(); // AllObjects
			writer.WriteStartElement(ELEMENT_ALLDEPENDENCIES);
			writer.WriteElementString(ELEMENT_COUNT, m_Everything.Count.ToString());
			foreach (IDatabaseObjectWrapper wrapper in m_Everything)
			{
				writer.WriteStartElement(ELEMENT_OBJECTDEPENDENCIES);
				Dependencies deps = wrapper.OutgoingDependencies;
				writer.WriteElementString(ELEMENT_COUNT, deps.Count.ToString());
				foreach (IDependency dep in deps)
				{
					dep.ToXml(writer);
				}
				writer.WriteEndElement(); // ObjectDependencies
			}
			writer.WriteEndElement(); // AllDependencies
			writer.WriteEndElement(); // DatabaseObjects
		}

		public string ToXml()
		{
			return XmlSpitterHelper.ToXml(this);
		}

        #endregion

        //---------------------------------------------------------------------------------
        public bool Contains(string owner, string name)
		{
			lock(m_Lock)
				return m_ByOwnerAndName.Contains(CreateHashKey(owner, name));
		}

		//---------------------------------------------------------------------------------
		protected string CreateHashKey(string owner, string name)
		{
			// Brackets keep owner and name apart: owner "dbo" and name "Orders" give
			// "[dbo].[Orders]". Case handling comes from the table's comparer, not from this key.
			return String.Format("[{0}].[{1}]", owner, name);
		}

		//---------------------------------------------------------------------------------
		internal bool Contains(int sysObjectsID)
		{
			lock(m_Lock)
				return m_BySysObjectsId.Contains(sysObjectsID);
		}

		//---------------------------------------------------------------------------------
		internal void AddObject(IDatabaseObjectWrapper obj)
		{
			lock (m_Lock)
			{
				if (obj.HasSysObjectID)
				{
					// Index these by the sysindexes.id column.
					int sysobjid = obj.SysObjectID;
					// The first object with a given system id wins; later ones are not indexed by
					// that id.
					if (!m_BySysObjectsId.Contains(sysobjid))
						m_BySysObjectsId.Add(sysobjid, obj);
				}

				var type = obj.ObjectType;

				// Indexes are kept out of the owner-and-name index, so they can be found only by
				// type, by id or in the flat list.
				if (obj.Object.HasOwner && obj.ObjectType != DependencyViewerObjectType.Index)
				{
					// Index by owner+shortname (hence URN-like)
					string hashKey = CreateHashKey(obj.Owner, obj.ShortName);
					var objectsByType = m_ByOwnerAndName[hashKey] as IDictionary;
					if (objectsByType == null)
					{
						objectsByType = new Hashtable();
						m_ByOwnerAndName.Add(hashKey, objectsByType);
					}
					if (!objectsByType.Contains(type))
					{
						objectsByType.Add(type, obj);
					}
					else
					{
						var dupedOb = objectsByType[type] as IDatabaseObjectWrapper;
						// Adding the same wrapper twice returns here, since its other indexes were
						// filled on the first add.
						if (obj == dupedOb)
							return;

						// A different object with the same owner, name and type is treated as an
						// error.
						throw new ReallyBadException(String.Format("AARGH!!!! I've just encountered another object of type {0} called '{1}'!",
							ObjectTypeHelper.GetI18nTypeString(type), hashKey));
					}
				}

				// Index duplicately by type
				var col = m_ByType[type] as IList;
				if (col == null)
				{
					col = new ArrayList();
					m_ByType.Add(type, col);
				}
				// These Contains checks keep each list free of duplicates if an object is added
				// again.
				if (!col.Contains(obj))
					col.Add(obj);

				if (!m_Everything.Contains(obj))
					m_Everything.Add(obj);

				var drvid = obj.DependencyViewerID;
				if (!m_ByDependencyViewerID.Contains(drvid))
					m_ByDependencyViewerID.Add(drvid, obj);
			}
		}

		//---------------------------------------------------------------------------------
		internal void RemoveObject(IDatabaseObjectWrapper obj)
		{
			lock (m_Lock)
			{
				if (obj.HasSysObjectID)
				{
					// Index these by the sysindexes.id column.
					int sysobjid = obj.SysObjectID;
					if (m_BySysObjectsId.Contains(sysobjid))
						m_BySysObjectsId.Remove(sysobjid);
				}

				if (obj.Object.HasOwner)
				{
					// Unindex by owner+shortname (hence URN-like)
					string hashKey = CreateHashKey(obj.Owner, obj.ShortName);
					if (m_ByOwnerAndName.Contains(hashKey))
					{
						var objectsByType = m_ByOwnerAndName[hashKey] as IDictionary;
						if (objectsByType != null)
						{
							// The entry is removed only if it is this very wrapper, so removing
							// one object cannot drop another that shares its name and type.
							if (objectsByType.Contains(obj.ObjectType) && objectsByType[obj.ObjectType] == obj)
								objectsByType.Remove(obj.ObjectType);

							// An emptied inner dictionary removes the whole name key, so
							// Contains(owner, name) turns false once the last object under it is
							// gone.
							if (objectsByType.Count == 0)
								m_ByOwnerAndName.Remove(hashKey);
						}
					}
				}

				var type = obj.ObjectType;
				// Unindex duplicately by type
				var col = m_ByType[type] as IList;

				if (col != null && col.Contains(obj))
					col.Remove(obj);

				if (m_Everything.Contains(obj))
					m_Everything.Remove(obj);

				var drvid = obj.DependencyViewerID;
				if (m_ByDependencyViewerID.Contains(drvid))
					m_ByDependencyViewerID.Remove(drvid);
			}
		}

		//---------------------------------------------------------------------------------
		internal void PerformCheekySysObjectIDSwap(int id1, int id2)
		{
			if (id1 == id2)
				return;

			var dbo = m_BySysObjectsId[id1] as IDatabaseObjectWrapper;

			if (dbo != null)
			{
				m_BySysObjectsId.Remove(id1);
				// Moves the object from id1 to id2, replacing whatever was stored under id2; if
				// id1 has no entry, nothing changes.
				m_BySysObjectsId[id2] = dbo;
			}
		}
	}
}
