/*
 * Contract for cleaning SQL script text that is read from and written to supplied streams, using a
 * SqlDsp.
 */
using ZalriLio.Versioning.Engine.Api.TransactSql;
using System;
using System.IO;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    public interface ICompareDataScriptCleaner
    {
        void CleanupSql(Func<TextReader> readerSupplier, Func<TextWriter> writerSupplier, SqlDsp sqlDsp);
    }
}
