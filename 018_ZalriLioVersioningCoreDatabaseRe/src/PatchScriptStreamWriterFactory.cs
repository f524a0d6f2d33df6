using System.IO;
using System.Text;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public class PatchScriptStreamWriterFactory : IPatchScriptStreamWriterFactory
    {
        /// <summary>
        /// Create a disposable stream writer that writes UTF-8 to the path specified.
        /// </summary>
        public StreamWriter CreatePatchScriptStreamWriter(string fullPath)
        {
            // Passing false truncates an existing file rather than appending. Encoding.UTF8 writes
            // a byte order mark at the start of the file.
            return new StreamWriter(fullPath, false, Encoding.UTF8);
        }
    }
}
