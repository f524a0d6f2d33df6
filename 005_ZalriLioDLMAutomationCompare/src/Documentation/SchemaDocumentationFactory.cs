/*
 * Turns a documentation directory into a SchemaDocumentation holding the files read from disk.
 */
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    internal class SchemaDocumentationFactory : ISchemaDocumentationFactory
    {
        readonly IFileSystem _fileSystem;

        public SchemaDocumentationFactory(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public SchemaDocumentation Create(string dbDocsDirectory)
        {
            // A missing directory yields null rather than an empty documentation, so callers must
            // check for null.
            if (!_fileSystem.DirectoryExists(dbDocsDirectory))
            {
                return null;
            }

            var files = _fileSystem.GetFilesFromDisk(dbDocsDirectory);

            return new SchemaDocumentation(files);
        }
    }
}
