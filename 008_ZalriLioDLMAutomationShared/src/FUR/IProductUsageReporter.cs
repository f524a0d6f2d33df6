/*
 * Numbers product operations from 1 and defines a reporter that takes one of them per call.
 */
namespace ZalriLio.DLMAutomation.Shared.FUR
{
    public enum ProductUsageType
    {
        NewDatabaseRelease = 1,
        UseDatabaseRelease = 2,
        BuildDatabasePackage = 3,
        TestDatabase = 4,
        PublishDatabasePackageToDlmDashboard = 5,
        SyncDatabase = 6
    }

    public interface IProductUsageReporter
    {
        void ReportProductUsage(ProductUsageType productUsageType);
    }
}
