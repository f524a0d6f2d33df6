/*
 * Holds the set of databases both as a list kept in sorted order and as a name lookup whose case
 * rules are fixed at construction. Adding, removing and clearing change both stores under the
 * SyncRoot lock. Each then raises the matching event through a synchronized handler set keyed by
 * private static objects. Clear and ClearAndDisposeOfMembers call RemoveDatabase for each item, so
 * every removal raises DatabaseRemoved before Cleared is raised once.
 */
using System;
using System.Collections;
using System.Resources;
using System.ComponentModel;

using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// A (thread safe) collection of IDatabase objects.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]

    public class Databases : IDependencyViewerCollection
    {
		/// <summary>
		/// Handlers are stored under per-event keys (s_DatabaseAdded, s_DatabaseRemoved, s_Cleared)
		/// rather than in delegate fields.
		/// </summary>
		private readonly EventHandlerSet m_EventHandlers = EventHandlerSet.Synchronized(new EventHandlerSet());

        private readonly IDictionary m_ByName;
        private readonly bool m_CaseSensitive;
        private readonly ArrayList m_Items;

        //---------------------------------------------------------------------------------
        internal Databases(bool caseSensitive)
        {
            m_CaseSensitive = caseSensitive;
			m_Items = new ArrayList();

            // When not case-sensitive, "Sales" and "SALES" are one key, so only one of them can be
            // added.
            if (caseSensitive)
				m_ByName = new Hashtable();
			else
				m_ByName = new Hashtable(StringComparer.InvariantCultureIgnoreCase);
        }

        public IDatabase this[int index]
        {
            get
            {
                lock(SyncRoot)
                    return m_Items[index] as DefaultDatabase;
            }
        }

        public IDatabase this[string name]
        {
            get
            {
                if (name == null)
                    throw new ArgumentNullException("name");

                lock (SyncRoot)
                    return m_ByName[name] as DefaultDatabase;
            }
        }

		public event DatabaseEventHandler DatabaseAdded
		{
			add { m_EventHandlers.AddHandler(s_DatabaseAdded, value); }
			remove { m_EventHandlers.RemoveHandler(s_DatabaseAdded, value); }
		}

		public event DatabaseEventHandler DatabaseRemoved
		{
			add { m_EventHandlers.AddHandler(s_DatabaseRemoved, value); }
			remove { m_EventHandlers.RemoveHandler(s_DatabaseRemoved, value); }
		}

		public event EventHandler Cleared
		{
			add { m_EventHandlers.AddHandler(s_Cleared, value); }
			remove { m_EventHandlers.RemoveHandler(s_Cleared, value); }
		}

        //---------------------------------------------------------------------------------
        public bool Contains(IDatabase database)
        {
            if (database == null)
				throw new ArgumentNullException("database");

            return Contains(database.Name);
        }

        //---------------------------------------------------------------------------------
        public bool Contains(string databaseName)
        {
            if (databaseName == null)
				throw new ArgumentNullException("databaseName");

            lock (SyncRoot)
				return m_ByName.Contains(databaseName);
        }

        //---------------------------------------------------------------------------------
		public void AddDatabase(IDatabase database)
		{
			if (database == null)
				throw new ArgumentNullException("database");

			lock (SyncRoot)
			{
				// Contains takes SyncRoot again; the lock is re-entrant on the same thread, so
				// this does not block.
				if (Contains(database))
				{
					throw new DatabaseAlreadyExistsException(
						String.Format(s_Resources.GetString(ERR_ALREADYEXISTS), database.Name),
						database);
				}

				m_Items.Add(database);
				m_ByName.Add(database.Name, database);
                // Re-sorting after each add keeps the list in the order given by the databases'
                // own comparison, since ArrayList.Sort uses their IComparable implementation.
                m_Items.Sort();
			}

			// The event is raised after the lock is released, so DatabaseAdded handlers do not run
			// while holding it.
			OnDatabaseAdded(database);
		}

        //---------------------------------------------------------------------------------
		public void RemoveDatabase(IDatabase database)
		{
			if (database == null)
				throw new ArgumentNullException("database");

			lock (SyncRoot)
			{
				if (!Contains(database))
					return;

				IDatabase candidate;
				// Walks backwards so RemoveAt does not shift items still to be visited. Every list
				// entry whose name matches under the collection's case rule is removed.
				for (int i = m_Items.Count - 1; i >= 0; i--)
				{
					candidate = this[i];
					if ((m_CaseSensitive && database.Name == candidate.Name)
						|| (!m_CaseSensitive && database.Name.ToLower() == candidate.Name.ToLower()))
					{
						m_Items.RemoveAt(i);
					}
				}

				m_ByName.Remove(database.Name);
			}

			OnDatabaseRemoved(database);
		}

        public void Clear()
		{
			lock (SyncRoot)
			{
				// Each RemoveDatabase call raises DatabaseRemoved while this lock is still held;
				// Cleared follows once the lock is released.
				for (int i = m_Items.Count - 1; i >= 0; i--)
				{
					RemoveDatabase(m_Items[i] as IDatabase);
				}
			}

			OnCleared();
		}

		public void ClearAndDisposeOfMembers()
		{
			lock (SyncRoot)
			{
				IDatabase db;
				for (int i = m_Items.Count - 1; i >= 0; i--)
				{
					db = m_Items[i] as IDatabase;
					RemoveDatabase(db);
					// The database is disposed only after it has left both stores and its
					// DatabaseRemoved handlers have run.
					db.Dispose();
				}
			}
			OnCleared();
		}

		protected virtual void OnDatabaseAdded(IDatabase database)
		{
			m_EventHandlers.Fire(s_DatabaseAdded, this, new DatabaseEventArgs(database));
		}

		protected virtual void OnDatabaseRemoved(IDatabase database)
		{
			m_EventHandlers.Fire(s_DatabaseRemoved, this, new DatabaseEventArgs(database));
		}

		protected virtual void OnCleared()
		{
			m_EventHandlers.Fire(s_Cleared, this, EventArgs.Empty);
		}

        #region ICollection Members

		/// <summary>
		/// Private keys that identify each event in the handler set.
		/// </summary>
		private static readonly object s_DatabaseAdded = new object();
		private static readonly object s_DatabaseRemoved = new object();
		private static readonly object s_Cleared = new object();
		private static readonly ResourceManager s_Resources = new ResourceManager(typeof(Databases));

        private const string ERR_ALREADYEXISTS = "ERR_ALREADYEXISTS";

        //---------------------------------------------------------------------------------
        public void CopyTo(Array array, int index)
        {
            lock (SyncRoot)
                m_Items.CopyTo(array, index);
        }

        //---------------------------------------------------------------------------------
        public int Count
        {
            get
            {
                lock (SyncRoot)
                    return m_Items.Count;
            }
        }

        //---------------------------------------------------------------------------------
        public bool IsSynchronized => true;

        //---------------------------------------------------------------------------------
        public IEnumerator GetEnumerator()
        {
            lock (SyncRoot)
                return m_Items.GetEnumerator();
        }

        /// <summary>
        /// The lock object.
        /// </summary>
        public object SyncRoot { get; } = new object();
        #endregion
    }
}
