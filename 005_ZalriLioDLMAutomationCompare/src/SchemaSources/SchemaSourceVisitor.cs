/*
 * Implements double dispatch over schema sources with delegates instead of subclasses. The
 * constructor takes one function per concrete source kind. Visit calls the source's Accept, the
 * source calls back the matching Visit method, and that method runs the function. Database
 * packages also receive the visitor itself, so their function can pass the same visitor on. The
 * non-generic class holds two reusable boolean visitors built this way.
 */
using System;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    public class SchemaSourceVisitor<T>
    {
        private readonly Func<DatabaseConnection, T> _connectionAction;
        private readonly Func<ScriptsFolder, T> _scriptsFolderAction;
        private readonly Func<ScriptsFolderPath, T> _scriptsFolderPathAction;
        private readonly Func<PackageFilePath, T> _packageFilePathAction;
        /// <summary>
        /// Takes the visitor as a second argument so a package can dispatch again with the same set
        /// of functions.
        /// </summary>
        private readonly Func<DatabasePackage, SchemaSourceVisitor<T>, T> _databasePackageAction;

        /// <summary>
        /// All five functions are required, so every source kind has a handler.
        /// </summary>
        public SchemaSourceVisitor(
            Func<DatabaseConnection, T> connectionAction,
            Func<ScriptsFolder, T> scriptsFolderAction,
            Func<ScriptsFolderPath, T> scriptsFolderPathAction,
            Func<PackageFilePath, T> packageFilePathAction,
            Func<DatabasePackage, SchemaSourceVisitor<T>, T> databasePackageAction)
        {
            Guard.ArgumentNotNull(connectionAction, "connectionAction");
            Guard.ArgumentNotNull(scriptsFolderAction, "scriptsFolderAction");
            Guard.ArgumentNotNull(scriptsFolderPathAction, "scriptsFolderPathAction");
            Guard.ArgumentNotNull(packageFilePathAction, "packageFilePathAction");
            Guard.ArgumentNotNull(databasePackageAction, "databasePackageAction");

            _connectionAction = connectionAction;
            _scriptsFolderAction = scriptsFolderAction;
            _scriptsFolderPathAction = scriptsFolderPathAction;
            _packageFilePathAction = packageFilePathAction;
            _databasePackageAction = databasePackageAction;
        }

        /// <summary>
        /// Entry point that goes through the source's own dispatch; calling a Visit method directly
        /// skips it.
        /// </summary>
        public T Visit(ISchemaSource schemaSource)
        {
            Guard.ArgumentNotNull(schemaSource, "schemaSource");
            return schemaSource.Accept(this);
        }

        public T VisitDatabaseConnection(DatabaseConnection databaseConnection)
        {
            return _connectionAction(databaseConnection);
        }

        public T VisitScriptsFolder(ScriptsFolder scriptsFolder)
        {
            return _scriptsFolderAction(scriptsFolder);
        }

        public T VisitScriptsFolderPath(ScriptsFolderPath scriptsFolderPath)
        {
            return _scriptsFolderPathAction(scriptsFolderPath);
        }

        public T VisitPackagePath(PackageFilePath packageFilePath)
        {
            return _packageFilePathAction(packageFilePath);
        }

        public T VisitDatabasePackage(DatabasePackage databasePackage)
        {
            return _databasePackageAction(databasePackage, this);
        }
    }

    public static class SchemaSourceVisitor
    {
        /// <summary>
        /// True only for direct database connections; packages answer by forwarding the visitor
        /// through AcceptToProxy.
        /// </summary>
        public static SchemaSourceVisitor<bool> IsADatabase { get; } = new SchemaSourceVisitor<bool>(
            database => true,
            sf => false,
            sfp => false,
            pfp => false,
            (package, visitor) => package.AcceptToProxy(visitor));
        
        /// <summary>
        /// True for both scripts-folder kinds and also for package file paths. Only database
        /// connections return false, and packages are again forwarded.
        /// </summary>
        public static SchemaSourceVisitor<bool> IsAScriptsFolder { get; } = new SchemaSourceVisitor<bool>(
            database => false,
            sf => true,
            sfp => true,
            pfp => true,
            (package, visitor) => package.AcceptToProxy(visitor));
    }
}
