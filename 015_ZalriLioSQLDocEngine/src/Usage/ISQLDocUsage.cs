/*
 * Reports usage: a delegate that takes a string and an object for feature usage, a call for each
 * product-usage event type, and a callback that receives identifiable and non-identifiable
 * information after a licence check.
 */
using System;
using System.Collections.Generic;

namespace ZalriLio.SQLDoc.Engine.Usage
{
    public interface ISQLDocUsage
    {
        Action<string, object> ReportFeatureUsageFunction { get; }

        void ReportProductUsage(SQLDocProductUsageEventType usageEventType);
        void LicenceStateCheckedCallback(IDictionary<string, object> identifiableinformation,
            IDictionary<string, object> nonidentifiableinformation);
    }
}
