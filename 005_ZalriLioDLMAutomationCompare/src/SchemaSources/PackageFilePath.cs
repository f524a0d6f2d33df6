/*
 * Wraps a package file path as a schema source: visitors are sent to their package-path branch,
 * and the description comes from SchemaSourceDescription.
 */
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    public sealed class PackageFilePath : ISchemaSource
    {
        /// <summary>
        /// Stored as given; only the description turns it into a full path.
        /// </summary>
        public readonly string Path;
        
        public PackageFilePath(string path)
        {
            Guard.ArgumentNotNull(path, "path");
            Path = path;
        }

        T ISchemaSource.Accept<T>(SchemaSourceVisitor<T> visitor)
        {
            Guard.ArgumentNotNull(visitor, "visitor");
            return visitor.VisitPackagePath(this);
        }

        public SchemaSourceDescription Description
        {
            // Builds a new description on each access, with the path made absolute.
            get { return SchemaSourceDescription.ForPackageFile(Path); }
        }

        public override string ToString()
        {
            return Description.ToString();
        }
    }
}
