/*
 * Checks a schema source according to its kind, using a visitor with one handler per kind.
 * Database connections are validated by opening them, and package file paths must point to zip
 * archives. Scripts folders and scripts folder paths pass with no check. A database package is
 * visited through AcceptToProxy with the same visitor.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.OS;

namespace ZalriLio.DLMAutomation.Compare.Validation
{
    internal class SchemaSourceValidator : ISchemaSourceValidator
    {
        private readonly IZipper _zipper;
        private readonly IDatabaseConnectionValidator _databaseConnectionValidator;

        public SchemaSourceValidator(IZipper zipper, IDatabaseConnectionValidator databaseConnectionValidator)
        {
            _zipper = zipper;
            _databaseConnectionValidator = databaseConnectionValidator;
        }

        public void ValidateSchemaSource(ISchemaSource schemaSource, string parameterName)
        {
            var visitor = new SchemaSourceVisitor<Unit>(
                databaseConnection =>
                    {
                        _databaseConnectionValidator.Validate(databaseConnection, parameterName);
                        // The visitor requires a result, so each handler returns null of the
                        // placeholder Unit type.
                        return null;
                    },
                scriptsFolder => null,
                scriptsFolderPath => null,
                packageFilePath => ValidatePackageFilePath(packageFilePath, parameterName),
                (dbPackage, v) => dbPackage.AcceptToProxy(v)
            );
            visitor.Visit(schemaSource);
        }

        private Unit ValidatePackageFilePath(PackageFilePath packageFilePath, string parameterName)
        {
            var path = packageFilePath.Path;
            // Only whether the file is a zip archive is checked, not its contents; the path fills
            // two of the error's arguments.
            if (!_zipper.IsZipFile(path))
                throw TerminatingException.New(CoreErrors.PackageIsNotAValidZipArchive, null, path,
                                               path, parameterName);
            return null;
        }

        /// <summary>
        /// Empty type used only as the visitor's result type; no instance is ever created, as every
        /// handler returns null.
        /// </summary>
        private class Unit
        {
        }
    }
}
