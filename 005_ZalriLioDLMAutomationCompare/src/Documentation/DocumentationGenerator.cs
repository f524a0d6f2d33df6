/*
 * Generates schema documentation for a database by driving an external documentation tool through
 * a temporary project file. GenerateDocumentation creates a temporary folder and has the project
 * writer put project.sqldoc inside it, carrying the project name and output location. It then
 * builds guarded arguments from that file path and the database connection, runs the tool with the
 * log, and hands the result to a handler together with the database. The tool runs inside the
 * using block, so the project file is still there while it reads it.
 */
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.DLMAutomation.Shared.Security;
using System.IO;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    internal class DocumentationGenerator : IDocumentationGenerator
    {
        private readonly IDocRunner _docRunner;

        private readonly ISqlDocProjectWriter _sqlDocProjectWriter;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly ILog _log;

        public DocumentationGenerator(IDocRunner docRunner, ISqlDocProjectWriter sqlDocProjectWriter,
            ITemporaryFolderFactory temporaryFolderFactory,
            ILog log)
        {
            Guard.ArgumentNotNull(docRunner, nameof(docRunner));
            Guard.ArgumentNotNull(sqlDocProjectWriter, nameof(sqlDocProjectWriter));
            Guard.ArgumentNotNull(temporaryFolderFactory, nameof(temporaryFolderFactory));
            Guard.ArgumentNotNull(log, nameof(log));

            _docRunner = docRunner;
            _sqlDocProjectWriter = sqlDocProjectWriter;
            _temporaryFolderFactory = temporaryFolderFactory;
            _log = log;
        }

        public void GenerateDocumentation(IDatabase database, string projectName, string outputLocation)
        {
            using (var tempFolder = _temporaryFolderFactory.CreateFolder())
            {
                var sqlDocProjectPath = Path.Combine(tempFolder.FullPath, "project.sqldoc");
                _sqlDocProjectWriter.Write(projectName, sqlDocProjectPath, outputLocation);
                // The arguments include the database connection, which is why they are kept as a
                // GuardedString rather than a plain string.
                GuardedString docArgs = DocArgumentsBuilder.BuildArguments(sqlDocProjectPath, database.DatabaseConnection);
                // The run result is not returned to the caller; HandleSQLDocResult decides how to
                // report it, using the log and the database.
                var result = _docRunner.RunDoc(docArgs, _log);
                result.HandleSQLDocResult(_log, database);
            }
        }
    }
}
