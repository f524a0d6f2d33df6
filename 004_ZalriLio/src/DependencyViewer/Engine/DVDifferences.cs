/*
 * Keeps DVDifference records in an ArrayList behind the non-generic ICollection interface, so
 * callers can count, enumerate, copy and lock on them. New entries go in only through the typed
 * Add method.
 */
using System;
using System.Collections;

namespace ZalriLio.DependencyViewer.Engine
{
    using ICollection = System.Collections.ICollection;

    internal class DVDifferences : ICollection
    {
        private readonly IList m_List;

        internal DVDifferences()
        {
            m_List = new ArrayList();
        }

        /// <summary>
        /// The as cast yields null for an entry that is not a DVDifference, which only a null
        /// passed to Add can produce; an index out of range throws from the list.
        /// </summary>
        public DVDifference this[int index]
        {
            get
            {
                return m_List[index] as DVDifference;
            }
        }

        public void CopyTo(Array array, int index)
        {
            m_List.CopyTo(array, index);
        }

        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        public object SyncRoot
        {
            get
            {
                return m_List.SyncRoot;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return m_List.IsSynchronized;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        public void Add(DVDifference difference)
        {
            m_List.Add(difference);
        }
    }
}
