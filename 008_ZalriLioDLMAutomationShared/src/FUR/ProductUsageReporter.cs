/*
 * Maps each product usage enum value to its fixed event name and reports that name through the
 * usage session. Any enum value without a case here throws ArgumentException, so a new
 * ProductUsageType member needs a matching case before it can be reported.
 */
using System;
using ZalriLio.Usage.Client;

namespace ZalriLio.DLMAutomation.Shared.FUR
{
    internal sealed class ProductUsageReporter : IProductUsageReporter
    {
        private readonly IUsageSession _usageSession;

        public ProductUsageReporter(IUsageSession usageSession)
        {
            Guard.ArgumentNotNull(usageSession, nameof(usageSession));

            _usageSession = usageSession;
        }

        public void ReportProductUsage(ProductUsageType productUsageType)
        {
            string eventName;
            switch (productUsageType)
            {
                case ProductUsageType.BuildDatabasePackage:
                    // These strings are the event names the usage session receives. Changing one
                    // changes what is reported, not just the label.
                    eventName = "database.package.created";
                    break;
                case ProductUsageType.NewDatabaseRelease:
                    eventName = "database.release.created";
                    break;
                case ProductUsageType.PublishDatabasePackageToDlmDashboard:
                    eventName = "database.package.published.to-dlmdashboard";
                    break;
                case ProductUsageType.SyncDatabase:
                    eventName = "database.schema.synchronized";
                    break;
                case ProductUsageType.TestDatabase:
                    eventName = "database.tests.executed";
                    break;
                case ProductUsageType.UseDatabaseRelease:
                    eventName = "database.release.deployed";
                    break;
                default:
                    // Throwing here also rejects integers cast to the enum that match no named
                    // member.
                    throw new ArgumentException("Unhandled product usage type: "+ productUsageType);
            }

            // Only the name is passed, so the session's payload parameter takes its default of
            // null.
            _usageSession.ReportProductUsage(eventName);
        }
    }
}
