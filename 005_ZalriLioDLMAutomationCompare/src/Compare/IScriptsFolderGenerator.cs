/*
 * Contract for turning any schema source into a scripts folder, with a flag to skip static data, a
 * list of table names and a parser-error flag.
 */
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    public interface IScriptsFolderGenerator
    {
        ScriptsFolder MakeScriptsFolderFromSchemaSource (ISchemaSource schemaSource,
            bool ignoreStaticData,
            IEnumerable<string> tableNames,
            bool ignoreParserErrors);
    }
}
