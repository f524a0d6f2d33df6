using System.IO;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Creation
{
    // Having a specific class for writing script headers, rather than having this spread across
    // a bunch of other classes, allows us to easily try different scripting headers, and move more
    // quickly.
    //
    // Ideally, we'd pass StreamWriters to these methods, but StreamWriter is sealed, so cannot be mocked.
    // TextWriter is the base.
    public interface IMigrationScriptWriter
    {
        /// <summary>
        /// Writes a script that has a header but no migration body, using the project settings.
        /// </summary>
        void WriteEmptyScript(TextWriter textWriter, DatabaseProjectSettings settings);

        /// <summary>
        /// The transaction handling mode is passed separately from the script contents, so the
        /// caller decides it rather than the body text.
        /// </summary>
        void WriteScript(TextWriter textWriter, TransactionHandlingMode transactionHandlingMode, string migrationContents, DatabaseProjectSettings settings);
    }
}
