/*
 * Turns cmdlet parameter values into schema sources by running them through the object parser, and
 * raises a terminating error for any result that is not a schema source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Errors;

namespace ZalriLio.DLMAutomation.PowerShell.ParameterParsing
{
    class SchemaSourceParser : ISchemaSourceParser
    {
        private readonly IObjectParser _objectParser;

        public SchemaSourceParser(IObjectParser objectParser)
        {
            _objectParser = objectParser;
        }

        public IEnumerable<ISchemaSource> CreateSourcesFromParameterValue(object parameterValue, string parameterName)
        {
            // Select is lazy, so each value is parsed and checked, and any error thrown, only as
            // the returned sequence is enumerated.
            return _objectParser.CreateFromParameterValues(parameterValue, parameterName).Select(schemaSourceOrPath => CreateSourceFromParameterValue(schemaSourceOrPath, parameterName));
        }

        public ISchemaSource CreateSourceFromParameterValue(object parameterValue, string parameterName)
        {
            var parsedValue = _objectParser.CreateFromParameterValue(parameterValue, parameterName);
            var source = parsedValue as ISchemaSource;
            if (source != null)
            {
                return source;
            }
            // The parsed value's text fills two message slots, alongside the parameter name.
            throw TerminatingException.New(CoreErrors.InvalidConnectionStringOrPathNotFound, null, parsedValue.ToString(), parsedValue.ToString(), parameterName);
        }
    }
}
