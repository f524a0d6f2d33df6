// Stands in for the comparison report library's SqlDeployment (outside library): the warnings
// and the deployment script that the report shows.
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.Compare.Report
{
    public sealed class SqlDeployment
    {
        public SqlDeployment(IEnumerable<CompareWarning> warnings, string script)
        {
            Warnings = (warnings ?? Enumerable.Empty<CompareWarning>()).ToList();
            Script = script ?? string.Empty;
        }

        public IReadOnlyList<CompareWarning> Warnings { get; }

        public string Script { get; }
    }
}
