// Stand-in for the comparison engine's IDatabaseObjects<T> (ZalriLio.SQLCompare.Engine): one
// collection of a database's model.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public interface IDatabaseObjects<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[string fullyQualifiedName] { get; }
    }
}
