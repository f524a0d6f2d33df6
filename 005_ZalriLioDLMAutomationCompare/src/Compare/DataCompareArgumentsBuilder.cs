/*
 * Builds argument sets for the data compare tool over named tables: comparing two databases, or
 * syncing a database's rows into a scripts folder. Both chain connection or folder arguments, one
 * include-table argument and optional flags on a GuardedStringBuilder, then finish it into a
 * GuardedString.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal static class DataCompareArgumentsBuilder
    {
        /// <summary>
        /// Builds the SQL Data Compare arguments to compare the static data tables in two databases
        /// </summary>
        internal static GuardedString CompareStaticDataBetweenDatabases(DatabaseConnection databaseConnection1,
            DatabaseConnection databaseConnection2, ICollection<string> tableNames, Options options, bool ignoreParserErrors)
        {
            return
                new GuardedStringBuilder()
                    .AppendDatabaseArguments(databaseConnection1, ArgumentType.Source)
                    .AppendDatabaseArguments(databaseConnection2, ArgumentType.Target)
                    .AppendDataCompareTableNames(tableNames)
                    .AppendUnmaskedArgument(ignoreParserErrors ? "/ignoreParserErrors" : null)
                    .AppendUnmaskedArgument(options.GetDataCompareOptions())
                    .ToGuardedString();
        }

        internal static GuardedString SyncStaticDataIntoScriptsFolder(string scriptsFolderPath,
                DatabaseConnection databaseConnection, IEnumerable<string> tableNames, bool ignoreParserErrors)
        {
            // Unlike the comparison, this set adds /sync and carries no data-compare options.
            return
                new GuardedStringBuilder()
                    .AppendDatabaseArguments(databaseConnection, ArgumentType.Source)
                    .AppendScriptsFolderArguments(scriptsFolderPath, ArgumentType.Target)
                    .AppendDataCompareTableNames(tableNames)
                    .AppendUnmaskedArgument("/sync")
                    .AppendUnmaskedArgument(ignoreParserErrors ? "/ignoreParserErrors" : null)
                    .ToGuardedString();
        }

        /// <summary>
        /// Each name is regex-escaped and the names are joined with |, so [dbo].[A] and B give
        /// /include:table:\[dbo]\.\[A]|B; an empty collection leaves the argument as
        /// /include:table: with nothing after it.
        /// </summary>
        private static GuardedStringBuilder AppendDataCompareTableNames(this GuardedStringBuilder arguments,
                                                                        IEnumerable<string> tableNames)
        {
            var tableNamesArgument = string.Join(@"|", tableNames.Select(Regex.Escape));
            return arguments.AppendUnmaskedArgument("/include:table:" + tableNamesArgument);
        }
    }
}
