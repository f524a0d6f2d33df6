/*
 * Keeps a one-to-one map from wrapped engine objects to the wrappers built around them. Each
 * public CreateWrapper overload picks an adapter for one kind of object and passes it to the
 * private overload. That overload builds a DefaultDatabaseObject bound to this factory's database
 * and records it under the adapter's wrapped object. Lookups, removal and re-keying all go through
 * that one map.
 */
using System;
using System.Collections;
using System.Resources;
using ZalriLio.SQLCompare.Engine;
using Index = ZalriLio.SQLCompare.Engine.Index;

namespace ZalriLio.DependencyViewer.Engine
{
	internal class DatabaseObjectWrapperFactory
	{
		private static readonly ResourceManager s_Resources = new ResourceManager(typeof(DatabaseObjectWrapperFactory));
		private const string ERR_FIELDSNOTSUPPORTED = "ERR_FIELDSNOTSUPPORTED";

		private readonly IDatabase m_Database;
		/// <summary>
		/// Keys are the wrapped engine objects and values are their wrappers; being a Hashtable,
		/// keys compare by the objects' own Equals and GetHashCode.
		/// </summary>
		private readonly IDictionary m_ObjectsToWrappers;

		internal DatabaseObjectWrapperFactory(IDatabase database)
		{
			m_Database = database;
			m_ObjectsToWrappers = new Hashtable();
		}

		internal IDatabaseObjectWrapper this[object sqlCompareObject]
		{
			get
			{
				// A missing key gives null from the Hashtable, so the result is null when nothing
				// is registered for the object.
				return m_ObjectsToWrappers[sqlCompareObject] as IDatabaseObjectWrapper;
			}
		}

		internal ICollection SqlCompareObjects => m_ObjectsToWrappers.Keys;

		internal void RegisterObjectWrapper(IDatabaseObjectWrapper wrapper)
		{
			object wrapped = wrapper.Object.Wrapped;

			// A second wrapper for an object that is already mapped is ignored, so the first
			// registration wins.
			if (!m_ObjectsToWrappers.Contains(wrapped))
				m_ObjectsToWrappers.Add(wrapped, wrapper);
		}

		internal IDatabaseObjectWrapper CreateWrapper(SQLCompare.Engine.IDatabaseObject obj)
		{
			// Field objects are rejected with a localised message instead of getting a standard
			// adapter.
			if (obj is SQLCompare.Engine.Field)
				throw new ArgumentException(s_Resources.GetString(ERR_FIELDSNOTSUPPORTED));

			return CreateWrapper(new StandardDatabaseObjectAdapter(obj));
		}

		internal IDatabaseObjectWrapper CreateWrapper(ViewTableSuperClass viewTable, Index index)
		{
			return CreateWrapper(new IndexDatabaseObjectAdapter(viewTable, index));
		}

		internal IDatabaseObjectWrapper CreateWrapper(ForeignKey key)
		{
			return CreateWrapper(new ForeignKeyObjectAdapter(key));
		}

		internal IDatabaseObjectWrapper CreateWrapper(DVFileGroup fileGroup)
		{
			return CreateWrapper(new FileGroupObjectAdapter(fileGroup));
		}

		internal IDatabaseObjectWrapper CreateWrapper(CheckConstraint constraint)
		{
			return CreateWrapper(new CheckConstraintObjectAdapter(constraint));
		}

		internal bool ContainsWrapperFor(object sqlCompareObject)
		{
			return m_ObjectsToWrappers.Contains(sqlCompareObject);
		}

		internal void RemoveWrapper(IDatabaseObjectWrapper wrapper)
		{
			m_ObjectsToWrappers.Remove(wrapper.Object.Wrapped);
		}

		internal void PerformCheekySwap(object oldSqlCompareObject, object newSqlCompareObject)
		{
			if (oldSqlCompareObject == null)
				throw new ArgumentNullException("oldSqlCompareObject");

			if (newSqlCompareObject == null)
				throw new ArgumentNullException("newSqlCompareObject");

			var wrapper = this[oldSqlCompareObject];
			var adapter = wrapper.Object as AbstractSqlCompareDatabaseObjectAdapter;

			// The wrapper instance stays the same; only the adapter inside it now points at the
			// new object, and the map is then re-keyed to match.
			adapter.SetWrapped(newSqlCompareObject);

			m_ObjectsToWrappers.Remove(oldSqlCompareObject);
			m_ObjectsToWrappers.Add(newSqlCompareObject, wrapper);
		}

		private IDatabaseObjectWrapper CreateWrapper(ISqlCompareDatabaseObjectAdapter adapter)
		{
			var wrapper = new DefaultDatabaseObject(m_Database, adapter);

			// Hashtable.Add throws ArgumentException if the wrapped object is already mapped, so
			// each object can be wrapped through here only once.
			m_ObjectsToWrappers.Add(adapter.Wrapped, wrapper);

			return wrapper;
		}
	}
}
