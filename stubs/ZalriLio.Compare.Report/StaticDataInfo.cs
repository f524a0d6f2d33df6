// Stands in for the comparison report library's StaticDataInfo (outside library): the static
// data files of both sides and the tables whose data changed.
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.Compare.Report
{
    public sealed class StaticDataInfo
    {
        public static readonly StaticDataInfo Empty = new StaticDataInfo(new Dictionary<string, byte[]>(), new Dictionary<string, byte[]>(), new string[0]);

        public StaticDataInfo(IDictionary<string, byte[]> source, IDictionary<string, byte[]> target, IEnumerable<string> modifiedTableNames)
        {
            Source = source;
            Target = target;
            ModifiedTableNames = (modifiedTableNames ?? Enumerable.Empty<string>()).ToList();
        }

        public IDictionary<string, byte[]> Source { get; }

        public IDictionary<string, byte[]> Target { get; }

        public IReadOnlyList<string> ModifiedTableNames { get; }
    }
}
