/*
 * Declares stripping a context-reset header from SQL read through a stream factory, either
 * returning the text or writing it to a TextWriter.
 */
using System.IO;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.SqlCompare
{
    public interface IContextResetHeaderRemover
    {
        string ReadStreamWithoutContextReset(System.Func<Stream> sqlStreamProvider);
        void RemoveContextReset(System.Func<Stream> sqlStreamProvider, TextWriter writer);
    }
}
