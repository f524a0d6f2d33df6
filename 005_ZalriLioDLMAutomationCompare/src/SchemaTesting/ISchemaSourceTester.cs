/*
 * Contract for running tests against either a schema source or a project path, with the remaining
 * parameters identical for both.
 */
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    public interface ISchemaSourceTester
    {

        /// <summary>
        /// Takes the test to run, a test data flag, a data generator project file path, whether the
        /// query timeout was user-set, and database creation parameters.
        /// </summary>
        TestResults RunTests(ISchemaSource schemaToTest,
            string testToRun,
            bool includeTestData,
            string sqlDataGeneratorProjectFilePath,
            bool isQueryTimeoutUserSet,
            CreateDatabaseParameters createDatabaseParameters);

        TestResults RunTests(IProjectPath project,
            string testToRun,
            bool includeTestData,
            string sqlDataGeneratorProjectFilePath,
            bool isQueryTimeoutUserSet,
            CreateDatabaseParameters createDatabaseParameters);

    }
}
