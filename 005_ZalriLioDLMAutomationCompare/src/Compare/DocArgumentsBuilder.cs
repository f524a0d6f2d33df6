/*
 * Builds the argument set that runs a project file against one database, putting the /project:
 * argument before the connection arguments.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal class DocArgumentsBuilder
    {

        internal static GuardedString BuildArguments(string projectFilePath, DatabaseConnection databaseConnection)
        {
            return new GuardedStringBuilder()
                .AppendUnmaskedArgument($"/project:{projectFilePath}")
                .AppendDatabaseArguments(databaseConnection, ArgumentType.None)
                .ToGuardedString();
        }
    }
}
