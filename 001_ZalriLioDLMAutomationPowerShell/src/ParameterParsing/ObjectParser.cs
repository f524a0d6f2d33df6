/*
 * Turns a cmdlet parameter value into one of the schema or artifact objects the cmdlets work with.
 * Values that already are projects, build or release artifacts, or schema sources pass through
 * unchanged. Any other value is turned into text and tried first as a database connection string.
 * If that fails, it is tried as a file system path, which ParsePath opens as a project or, failing
 * that, as a build artifact. CreateFromParameterValues applies the same rules to each element of a
 * collection. Failures surface as TerminatingException with PowerShell error codes that name the
 * parameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.PowerShell.Errors;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.PowerShell.ParameterParsing
{
    internal class ObjectParser : IObjectParser
    {
        private readonly ISessionState _sessionState;
        private readonly IFileSystem _fileSystem;
        private readonly IBuildArtifactImporter _buildArtifactImporter;
        private readonly IProjectFactory _projectFactory;

        public ObjectParser(ISessionState sessionState, IFileSystem fileSystem, IBuildArtifactImporter buildArtifactImporter, IProjectFactory projectFactory)
        {
            _sessionState = sessionState;
            _fileSystem = fileSystem;
            _buildArtifactImporter = buildArtifactImporter;
            _projectFactory = projectFactory;
        }

        public string GetDescription(object parameter)
        {
            // ISchemaSource is tested first, so an object that is both a schema source and a build
            // artifact is described by its schema source type name.
            switch (parameter)
            {
                case ISchemaSource schemaSource:
                    return schemaSource.GetSchemaSourceTypeName();
                case ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact:
                    return "Zalrilio Database Build Artifact";
                default:
                    return "Unknown";
            }
        }

        public IEnumerable<object> CreateFromParameterValues(object parameterValue, string parameterName)
        {
            // check if collection and process individually if so
            var enumerable = LanguagePrimitives.GetEnumerable(parameterValue);
            // GetEnumerable returns null for values PowerShell doesn't treat as collections, so a
            // single value yields one result. This is an iterator, so parsing and its errors
            // happen only as the caller enumerates.
            if (enumerable == null)
                yield return CreateFromParameterValue(parameterValue, parameterName);
            else
                foreach (var item in enumerable)
                    yield return CreateFromParameterValue(item, parameterName);
        }

        public object CreateFromParameterValue(object parameterValue, string parameterName)
        {     
            // A null value, including a null element inside a collection, fails with
            // ArgumentIsNullOrEmpty naming the parameter.
            if (parameterValue == null)
                throw TerminatingException.New(PowershellErrors.ArgumentIsNullOrEmpty, targetObject: null, innerException: null, exceptionMessageArguments: parameterName);

            // Unwrapping lets the type tests below see the underlying .NET object rather than the
            // PSObject wrapper.
            if (parameterValue is PSObject psObject)
                parameterValue = psObject.BaseObject;
            
            switch (parameterValue)
            {
                // Objects that are already parsed, such as the output of an earlier cmdlet, are
                // returned as they are.
                case IProject _:
                case IBuildArtifact _:
                case IReleaseArtifact _:
                case ISchemaSource _:
                    return parameterValue;
            }

            // catch enumerable stuff thats not elsewhere dealt with and still has array wrappers (ie: no object[] array) - we don't support this pipeline style, given the kind of stuff we do in cmdlets.
            if (LanguagePrimitives.GetEnumerable(parameterValue) != null)
                throw TerminatingException.New(PowershellErrors.UnsupportedArgumentType, innerException: null, targetObject: parameterValue, exceptionMessageArguments: parameterName);

            // can be project (.dlmautomation), build artifact (.nuget.zip), a database, or a connection string or the path to a folder or the path to a build artifact, as a string.
            var parameterValueAsString = parameterValue.ToString();

            // first, try checking if one of the connection strings (database or zalrilio database build artifact)
            if (DatabaseConnection.TryGetConnection(parameterValueAsString, out var connection))
            {
                // A parsed connection still needs a server and a database, and a user name when a
                // SQL credential is given. A connection missing its database therefore fails here
                // with InvalidConnectionString and is never tried as a path.
                if (string.IsNullOrWhiteSpace(connection.ServerInstance) ||
                    string.IsNullOrWhiteSpace(connection.Database) ||
                    (connection.SQLServerCredential != null && string.IsNullOrWhiteSpace(connection.SQLServerCredential.UserName)))
                    throw TerminatingException.New(PowershellErrors.InvalidConnectionString, targetObject: parameterValue, innerException: null, exceptionMessageArguments: new object[] { parameterValueAsString, parameterName });

                return connection;
            }

            // Check everything else that is string based
            try
            {
                // Invalid path characters raise ValidationMetadataException, reported as
                // UnsupportedArgumentType. Any TerminatingException, whether from a
                // non-file-system path, a missing path, or a failed import in ParsePath, is
                // swallowed so that the combined error below is raised instead.
                var psPath = PSPath.ParseAndValidateParameterValue(parameterValueAsString, _sessionState);
                if (psPath != null)
                {
                    return ParsePath(psPath.Value);
                }
            }
            catch (ValidationMetadataException)
            {
                throw TerminatingException.New(PowershellErrors.UnsupportedArgumentType, innerException: null, targetObject: parameterValue, exceptionMessageArguments: parameterName);
            }
            catch (TerminatingException)
            {
            }

            // Reached after a swallowed TerminatingException; the message names both the value and
            // the parameter.
            throw TerminatingException.New(CoreErrors.InvalidConnectionStringOrPathNotFound, innerException: null, targetObject: parameterValueAsString, exceptionMessageArguments: new[] { parameterValueAsString, parameterName });
        }

        /// <summary>
        /// Checks existence first, so a missing path fails with PathNotFound before either factory
        /// runs.
        /// </summary>
        private object ParsePath(string path)
        {
            // is it one of our targets or sources? 
            if (!_fileSystem.FileExists(path) && !_fileSystem.DirectoryExists(path))
                throw TerminatingException.New(CoreErrors.PathNotFound, targetObject: this, innerException: null, exceptionMessageArguments: path);

            try
            {
                return _projectFactory.CreateFromPath(path);
            }
            catch (TerminatingException)
            {
                // Any TerminatingException from the project factory means the path is imported as
                // a build artifact instead. If the import fails, its exception propagates to the
                // caller.
                return _buildArtifactImporter.Import(path);
            }
        }
    }
}
