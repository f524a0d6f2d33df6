/*
 * Contract to fill a database with data, either plainly or by using a given data generator project
 * file.
 */
using ZalriLio.DLMAutomation.Compare.SchemaValidation;

namespace ZalriLio.DLMAutomation.Compare.SchemaTesting
{
    public interface ITestDataGenerator
    {
        void PopulateWithData (IDatabase database);

        void PopulateWithDataUsingProject (IDatabase database, string dataGeneratorProjectFile);
    }
}
