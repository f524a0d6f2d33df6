/*
 * Keeps one process-wide cache of SqlCompareDatabaseWrapper objects keyed by ConnectionProperties,
 * returning the cached wrapper for a key and raising its reference count on each request. On a
 * miss it first trims idle, unreferenced wrappers, then creates and stores a new one. Dictionary
 * access happens under one lock. Disposal, also run on app domain unload or process exit, disposes
 * every cached wrapper and makes later requests throw.
 */
using System;
using System.Collections;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
	internal sealed class SqlCompareDatabaseCache : IDisposable
	{
		// We can't just use a hashtable because we need to be able to return +1
		// referenced instances of all types of SqlCompareDatabaseWrapper.
		#region fields

		private static readonly SqlCompareDatabaseCache s_Instance = new SqlCompareDatabaseCache();

		/// <summary>
		/// Set to null once disposed.
		/// </summary>
		private IDictionary m_ConnectionPropertiesToDatabaseWrappers;
		private readonly object m_Lock = new object();

		private bool m_Disposed;

		#endregion fields

		#region constructor

		private SqlCompareDatabaseCache()
		{
			m_ConnectionPropertiesToDatabaseWrappers = new Hashtable();

			// The same delegate is attached to both events, so whichever fires first disposes the
			// cache.
			EventHandler handlerToAttach = HandleDomainUnloadOrExit;
			AppDomain.CurrentDomain.DomainUnload += handlerToAttach;

			AppDomain.CurrentDomain.ProcessExit += handlerToAttach;
		}

		#endregion constructor

		#region methods

		public void Dispose()
		{
			Dispose(true);
		}

		internal static SqlCompareDatabaseCache GetInstance()
		{
			return s_Instance;
		}

		[DoNotCaptureVariables]
		internal SqlCompareDatabaseWrapper GetDatabaseFor(ConnectionProperties conn)
		{
			CheckNotDisposed();

			SqlCompareDatabaseWrapper dw;
			lock (m_Lock)
			{
				// The as cast yields null for a missing key, so a miss falls through to creation.
				dw = m_ConnectionPropertiesToDatabaseWrappers[conn] as SqlCompareDatabaseWrapper;
				if (dw == null)
				{
					// CleanUp runs before the new wrapper is added, so the new one is never an
					// eviction candidate.
					CleanUp();
					dw = new SqlCompareDatabaseWrapper(conn);
					m_ConnectionPropertiesToDatabaseWrappers.Add(conn, dw);
				}
				dw.IncrementReferenceCount();
			}

			return dw;
		}

		private void CheckNotDisposed()
		{
			if (m_Disposed)
			{
				throw new ObjectDisposedException("SqlCompareDatabaseCache");
			}
		}

		/// <summary>
		/// Retain, at most, five unreferenced
		/// SqlCompareDatabaseWrapper instances in idle/ready state.
		/// </summary>
		private void CleanUp()
		{
			CheckNotDisposed();
			// Monitor locks are reentrant, so the call from GetDatabaseFor, which already holds
			// this lock, does not deadlock.
			lock (m_Lock)
			{
				ArrayList leastRecentlyUsedIdleUnreferenced = new ArrayList();
				foreach (SqlCompareDatabaseWrapper dw in m_ConnectionPropertiesToDatabaseWrappers.Values)
				{
					if (dw.ReferenceCount <= 0) // don't touch referenced instances
					{
						leastRecentlyUsedIdleUnreferenced.Add(dw);
					}
				}
				// Order comes from the wrapper's own comparison; with seven idle wrappers, the
				// first two after sorting are removed and five stay.
				leastRecentlyUsedIdleUnreferenced.Sort();
				while (leastRecentlyUsedIdleUnreferenced.Count > 5) // number of databases to keep around for future use, when not in use
				{
					SqlCompareDatabaseWrapper swThrowAway = leastRecentlyUsedIdleUnreferenced[0] as SqlCompareDatabaseWrapper;
					leastRecentlyUsedIdleUnreferenced.RemoveAt(0);
					m_ConnectionPropertiesToDatabaseWrappers.Remove(swThrowAway.ConnectionProperties);
					swThrowAway.Dispose();
				}
			}
		}

		private void HandleDomainUnloadOrExit(object source, EventArgs args)
		{
			Dispose();
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (m_Lock)
				{
					// Null after a first disposal, so a second call skips the loop.
					if (m_ConnectionPropertiesToDatabaseWrappers != null)
					{
						foreach (DictionaryEntry de in m_ConnectionPropertiesToDatabaseWrappers)
						{
							SqlCompareDatabaseWrapper sw = (SqlCompareDatabaseWrapper)de.Value;
							sw.Dispose();
						}
					}
					m_ConnectionPropertiesToDatabaseWrappers = null;
				}
				m_Disposed = true;
			}
		}

		~SqlCompareDatabaseCache()
		{
			// Passing false makes the finalizer do nothing.
			Dispose(false);
		}

		#endregion methods
	}
}
