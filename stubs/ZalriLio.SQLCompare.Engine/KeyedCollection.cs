// Stand-in for the comparison engine's KeyedCollection<T> (ZalriLio.SQLCompare.Engine): objects
// in the order added, found by their fully qualified name.

using System;
using System.Collections;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class KeyedCollection<T> : IDatabaseObjects<T> where T : IDatabaseObject
    {
        private readonly List<T> m_Items = new List<T>();
        private readonly Dictionary<string, T> m_ByName = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public int Count { get { return m_Items.Count; } }

        public T this[string fullyQualifiedName]
        {
            get
            {
                T item;
                if (m_ByName.TryGetValue(fullyQualifiedName, out item))
                    return item;
                return m_Items.Find(candidate => string.Equals(candidate.Name, fullyQualifiedName, StringComparison.OrdinalIgnoreCase));
            }
        }

        public T this[string owner, string name]
        {
            get
            {
                return m_Items.Find(candidate => string.Equals(candidate.Owner, owner, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        public T this[int index] { get { return m_Items[index]; } }

        public void Add(T item)
        {
            m_Items.Add(item);
            m_ByName[item.FullyQualifiedName] = item;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
