/*
 * Contract for reformatting SQL script text from a supplied reader to a supplied writer, using a
 * SqlDsp, baseline pending changes, and prefix and suffix text.
 */
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    public interface ICompareDataScriptFormatter
    {
        void ReformatSql(Func<TextReader> readerSupplier, Func<TextWriter> writerSupplier, SqlDsp sqlDsp,
            IEnumerable<IPendingChange> baselineChanges, string prefixText, string suffixText);
    }
}
