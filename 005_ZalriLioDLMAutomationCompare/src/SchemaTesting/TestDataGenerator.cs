/*
 * Fills a database with generated test data. It builds SQL Data Generator arguments for the
 * database's connection, with or without a project file, runs them through the generator runner
 * and passes the result to HandleSQLDataGeneratorResult with the log and the database.
 */
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Shared.Logging;


namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    internal class TestDataGenerator : ITestDataGenerator
    {
        private readonly IDataGeneratorRunner _dataGeneratorRunner;
        private readonly ILog _log;

        public TestDataGenerator(IDataGeneratorRunner dataGeneratorRunner, ILog log)
        {
            _dataGeneratorRunner = dataGeneratorRunner;
            _log = log;
        }

        public void PopulateWithData(IDatabase database)
        {
            var command = DataGeneratorArgumentsBuilder.RunDataGenerator(database.DatabaseConnection);

            _dataGeneratorRunner.RunDataGenerator(command, _log)
                                .HandleSQLDataGeneratorResult(_log, database);
        }

        /// <summary>
        /// Same as PopulateWithData, except that the generator arguments include the given project
        /// file.
        /// </summary>
        public void PopulateWithDataUsingProject(IDatabase database, string dataGeneratorProjectFile)
        {
            var command = DataGeneratorArgumentsBuilder.RunDataGeneratorWithProject(database.DatabaseConnection, dataGeneratorProjectFile);

            _dataGeneratorRunner.RunDataGenerator(command, _log)
                                .HandleSQLDataGeneratorResult(_log, database);
        }
    }
}
