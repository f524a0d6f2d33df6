/*
 * Builds one or more schema sources from a raw parameter value and its parameter name.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.PowerShell.ParameterParsing
{
    public interface ISchemaSourceParser
    {
        IEnumerable<ISchemaSource> CreateSourcesFromParameterValue(object parameterValue, string parameterName);
        ISchemaSource CreateSourceFromParameterValue(object parameterValue, string parameterName);
    }
}
