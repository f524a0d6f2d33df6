/*
 * Immutable summary of a schema source for display: a type plus the server, database or path that
 * the type needs. Each factory fills only the fields for its type and leaves the rest null. The
 * file-based factories store absolute paths. ToString gives a readable phrase for each known type
 * and lists every field for any other type value.
 */
using System;
using System.IO;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    public sealed class SchemaSourceDescription
    {
        /// <summary>
        /// Decides which of the other properties carry a value.
        /// </summary>
        public SchemaSourceType Type { get; private set; }
        public string Server { get; private set; }
        public string Database { get; private set; }
        public string Path { get; private set; }

        /// <summary>
        /// Both values are required; Path stays null.
        /// </summary>
        public static SchemaSourceDescription ForDatabase(string server, string database)
        {
            Guard.ArgumentNotNull(server, "server");
            Guard.ArgumentNotNull(database, "database");

            return new SchemaSourceDescription(SchemaSourceType.Database, server, database, null);
        }

        public static SchemaSourceDescription ForScriptsFolder(string path)
        {
            Guard.ArgumentNotNull(path, "path");

            // GetFullPath resolves a relative path against the process's current directory, so the
            // stored path depends on where the tool runs.
            return new SchemaSourceDescription(SchemaSourceType.ScriptsFolder, null, null, System.IO.Path.GetFullPath(path));
        }

        public static SchemaSourceDescription ForPackageFile(string path)
        {
            Guard.ArgumentNotNull(path, "path");

            return new SchemaSourceDescription(SchemaSourceType.PackageFile, null, null, System.IO.Path.GetFullPath(path));
        }

        /// <summary>
        /// Carries no location at all; only the type is set.
        /// </summary>
        public static SchemaSourceDescription ForDatabasePackage()
        {
            return new SchemaSourceDescription(SchemaSourceType.Package, null, null, null);
        }

        /// <summary>
        /// Private, so instances come only from the factories and their guards.
        /// </summary>
        private SchemaSourceDescription(SchemaSourceType type, string server, string database, string path)
        {
            Type = type;
            Server = server;
            Database = database;
            Path = path;
        }

        public override string ToString()
        {
            switch (Type)
            {
                case SchemaSourceType.Database:
                    return string.Format("database '{0}' on server '{1}'", Database, Server);
                case SchemaSourceType.PackageFile:
                    return string.Format("package file '{0}'", Path);
                case SchemaSourceType.ScriptsFolder:
                    return string.Format("scripts folder '{0}'", Path);
                case SchemaSourceType.Package:
                    return "database package";
                // Reached only for type values outside the four handled cases, such as an integer
                // cast to the enum.
                default:
                    return string.Format("unrecognised (Type: {0}, Server: {1}, Database: {2}, Path: {3})", Type, Server, Database,
                                         Path);
            }
        }
    }
}
