/*
 * Holds generated documentation as a read-only map from file keys to file contents; a null map is
 * rejected.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    public class SchemaDocumentation
    {
        public IReadOnlyDictionary<string, byte[]> Files { get; }

        public SchemaDocumentation(IReadOnlyDictionary<string, byte[]> files)
        {
            Guard.ArgumentNotNull(files, nameof(Files));
            Files = files;
        }
    }
}
