// Stand-in for the comparison engine's model metadata (ZalriLio.SQLCompare.Engine): facts about a
// registered database, one object of each type.

using System;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class Metadata
    {
        private readonly Dictionary<Type, object> m_Items = new Dictionary<Type, object>();

        public T GetMetadata<T>() where T : class
        {
            object item;
            return m_Items.TryGetValue(typeof(T), out item) ? (T)item : null;
        }

        public void SetMetadata<T>(T item) where T : class
        {
            m_Items[typeof(T)] = item;
        }
    }
}
