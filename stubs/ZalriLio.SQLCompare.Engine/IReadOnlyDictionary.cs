// Stand-in for the comparison engine's IReadOnlyDictionary (ZalriLio.SQLCompare.Engine): a keyed
// read-only view, such as the data compression of each partition.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public interface IReadOnlyDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        int Count { get; }
        TValue this[TKey key] { get; }
    }
}
