/*
 * Points a schema source at a scripts folder on disk by its path, without reading any files.
 * NewScriptsFolderPath prefers a db\state subfolder when one exists. For C:\repo it checks
 * C:\repo\db\state; if that is present, it becomes Path while the description still shows C:\repo.
 * Otherwise path and description both use the given path.
 */
using System.IO;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Domain.Projects
{
    public sealed class ScriptsFolderPath : ISchemaSource, IProjectPath
    {
        public string Path { get; }

        public static ScriptsFolderPath NewScriptsFolderPath(string path, IFileSystem fileSystem)
        {
            Guard.ArgumentNotNull(path, nameof(path));

            var dbStateFolderPath = System.IO.Path.Combine(path, "db", "state");

            // The file system is used here without a null check, so a null fileSystem fails at
            // this call.
            if (fileSystem.DirectoryExists(dbStateFolderPath))
                return new ScriptsFolderPath(dbStateFolderPath, path);

            return new ScriptsFolderPath(path);
        }

        public ScriptsFolderPath(string path)
        {
            Guard.ArgumentNotNull(path, nameof(path));

            Path = path;
            Description = SchemaSourceDescription.ForScriptsFolder(path);
        }

        /// <summary>
        /// Private, so only NewScriptsFolderPath can make the folder read differ from the folder
        /// shown.
        /// </summary>
        private ScriptsFolderPath(string path, string displayPath)
        {
            Guard.ArgumentNotNull(path, nameof(path));
            Guard.ArgumentNotNull(displayPath, nameof(displayPath));

            Path = path;
            Description = SchemaSourceDescription.ForScriptsFolder(displayPath);
        }
        
        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an ISchemaSource
        /// reference.
        /// </summary>
        T ISchemaSource.Accept<T>(SchemaSourceVisitor<T> visitor)
        {
            Guard.ArgumentNotNull(visitor, nameof(visitor));

            return visitor.VisitScriptsFolderPath(this);
        }

        public SchemaSourceDescription Description { get; private set; }

        public override string ToString()
        {
            return Description.ToString();
        }
    }
}
