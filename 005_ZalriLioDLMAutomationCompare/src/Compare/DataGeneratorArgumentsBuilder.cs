using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    /// <summary>
    /// ArgumentType.None adds the connection without a source or target role, since there is one
    /// database.
    /// </summary>
    internal class DataGeneratorArgumentsBuilder
    {
        /// <summary>
        /// Builds the arguments for the SQL Data Generator
        /// </summary>
        internal static GuardedString RunDataGenerator(DatabaseConnection databaseConnection)
        {
            return new GuardedStringBuilder()
                .AppendDatabaseArguments(databaseConnection, ArgumentType.None)
                .ToGuardedString();
        }

        /// <summary>
        /// Builds the arguments for the SQL Data Generator with a custom .ssdgp project
        /// </summary>
        public static GuardedString RunDataGeneratorWithProject(DatabaseConnection databaseConnection, string sqlDataGeneratorProjectPath)
        {
            return new GuardedStringBuilder()
            .AppendDatabaseArguments(databaseConnection, ArgumentType.None)
                .AppendUnmaskedArgument($"/project:{sqlDataGeneratorProjectPath}")
                .ToGuardedString();
        }
    }
}
