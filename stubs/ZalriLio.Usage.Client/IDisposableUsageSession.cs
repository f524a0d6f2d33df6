// Stand-in for the usage-reporting client's IDisposableUsageSession (ZalriLio.Usage.Client):
// a started session, which ends on Dispose.

using System;
using System.Collections.Generic;
using ZalriLio.Usage.Client.Licensing;

namespace ZalriLio.Usage.Client
{
    public interface IDisposableUsageSession : IUsageSession, IDisposable
    {
        void ReportLegacyLicenseInfo(string serialNumber, LegacyLicenseState licenseState);

        void ReportLicenceInfomation(IDictionary<string, object> identifiableInformation, IDictionary<string, object> nonIdentifiableInformation);
    }
}
