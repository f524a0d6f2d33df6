/*
 * Opens one usage session per instance, tagged with the product id, the version and, if given, the
 * hosting application name. Product, feature and licence reports are forwarded to that session.
 * WaitForEventsToBeSent ends the session by disposing it, so it belongs after the last report.
 */
using System.Collections.Generic;
using log4net;
using ZalriLio.Usage.Client;
using ZalriLio.Usage.Client.Licensing;

namespace ZalriLio.SQLDoc.Engine.Usage
{
    public sealed class SQLDocApplicationUsageHelper : ISQLDocUsage
    {
	    private readonly IDisposableUsageSession m_UsageSession;

	    public SQLDocApplicationUsageHelper(string productId, System.Version version, string hostingAppName)
        {
            ILog logger = LogManager.GetLogger("Zalrilio.Usage");
            // Usage client messages and errors go to the "Zalrilio.Usage" log4net logger.
            var usageLogger = new DefaultUsageLogger(info => logger.Info(info), (error,exception) =>  logger.Error(error, exception));
            var usageSessionFactory = new UsageSessionFactory(productId, version, usageLogger);
            // The hostingAppName entry is added only when a name is given, so a null name leaves
            // the session properties empty.
            var sessionProperties = new Dictionary<string, string>();
            if(hostingAppName != null) 
                sessionProperties["hostingAppName"] = hostingAppName;
            // The session starts in the constructor, so callers need no separate start call before
            // reporting.
            m_UsageSession = usageSessionFactory.StartUsageSession(sessionProperties);
        }

        public void ReportProductUsage(SQLDocProductUsageEventType usageEventType)
		{
			m_UsageSession.ReportProductUsage(usageEventType.EventType);
		}

        public System.Action<string, object> ReportFeatureUsageFunction
        {
            get
            {
                // Each read of this property returns a new delegate over the same session, for
                // callers that take a plain callback.
                return (s, o) => m_UsageSession.ReportFeatureUsage(s, o);
            }
        }

        public void LicenceStateCheckedCallback(IDictionary<string, object> identifiableinformation, IDictionary<string, object> nonidentifiableinformation)
    	{
			m_UsageSession.ReportLicenceInfomation(identifiableinformation, nonidentifiableinformation);
    	}


	    public void ReportLegacyLicenceInfo(string serialNumber, LegacyLicenseState licenseState)
	    {
		    m_UsageSession.ReportLegacyLicenseInfo(serialNumber, licenseState);
	    }

	    public void WaitForEventsToBeSent()
        {
            // The null-conditional call does nothing when no session is held.
            m_UsageSession?.Dispose();
        }
    }
}
