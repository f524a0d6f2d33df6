/*
 * Puts a freshly generated metadata header at the top of every migration script the retriever
 * returns for a project, rewriting each file in place as UTF-8. Each file gets a new Guid and the
 * project's default transaction handling mode. The existing text is kept unchanged below the new
 * header, including any header that was already there.
 */
using System.IO;
using System.Text;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    internal sealed class MigrationMetadataFixer : IMigrationMetadataFixer
    {
        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly ISqlAwareMigrationMetadataGenerator _sqlAwareMigrationMetadataGenerator;

        public MigrationMetadataFixer(IScriptFileRetriever scriptFileRetriever,
            ISqlAwareMigrationMetadataGenerator sqlAwareMigrationMetadataGenerator)
        {
            _scriptFileRetriever = scriptFileRetriever;
            _sqlAwareMigrationMetadataGenerator = sqlAwareMigrationMetadataGenerator;
        }

        public void FixMetadata(Api.Filesystem.ProjectFileSystemInfo projectFileSystemInfo)
        {
            var scripts = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo);

            foreach (var scriptPath in scripts)
            {
                var metadata = new Api.VersioningProject.MigrationMetadata(System.Guid.NewGuid(),
                    projectFileSystemInfo.DatabaseProjectSettings.DefaultTransactionHandlingMode, null, false);
                // The whole file must be read before the StreamWriter opens it, because opening
                // with append set to false truncates the file and the old contents would be lost.
                var oldMigrationContents = File.ReadAllText(scriptPath);
                // Output is UTF-8 whatever the file's previous encoding was; Encoding.UTF8 also
                // makes StreamWriter write a byte order mark.
                using (var scriptTextWriter = new StreamWriter(scriptPath, false, Encoding.UTF8))
                {
                    scriptTextWriter.Write(_sqlAwareMigrationMetadataGenerator.GenerateMigrationHeader(metadata, projectFileSystemInfo.DatabaseProjectSettings));
                    scriptTextWriter.WriteLine();
                    scriptTextWriter.Write(oldMigrationContents);
                }
            }
        }
    }
}
