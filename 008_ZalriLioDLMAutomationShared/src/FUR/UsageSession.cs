/*
 * Usage session adapter that lazily builds a single real usage-reporting session and forwards
 * product and feature events to it. Each report calls GetProxy, which asks the session store for
 * the entry under a fixed key and hands over the factory. The default factory reads the file
 * version and licence state and starts a session, with an optional hostingAppName property. It
 * hooks disposal to process exit and reports the legacy licence information. Reporter messages and
 * errors are written to the debug log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Licensing;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.Session;
using ZalriLio.SQLAutomationLicense.Client;
using ZalriLio.Shared.OSAbstractions.Environment;
using ZalriLio.Usage.Client;
using ZalriLio.Usage.Client.Licensing;

namespace ZalriLio.DLMAutomation.Shared.FUR
{
    internal sealed class UsageSession
        : IUsageSession
    {
        private readonly ISessionStore _sessionStore;
        private readonly IUsageLogger _usageLogger;
        private readonly IAutomationLicensingClientFacade _automationLicensingClientFacade;
        private readonly IEnvironment _environment;
        /// <summary>
        /// Builds the real session. The public constructor points it at CreateDefaultUsageSession,
        /// and the internal one lets a different factory be supplied.
        /// </summary>
        private readonly Func<IDisposableUsageSession> _proxyFactory;

        [ExcludeFromCodeCoverage]
        public UsageSession(
            ILog log,
            IAutomationLicensingClientFacade automationLicensingClientFacade,
            IEnvironment environment,
            ISessionStore sessionStore
        )
        {
            Guard.ArgumentNotNull(log, nameof(log));
            Guard.ArgumentNotNull(automationLicensingClientFacade, nameof(automationLicensingClientFacade));
            Guard.ArgumentNotNull(environment, nameof(environment));
            Guard.ArgumentNotNull(sessionStore, nameof(sessionStore));

            _usageLogger = CreateUsageLogger(log);
            _automationLicensingClientFacade = automationLicensingClientFacade;
            _environment = environment;
            _sessionStore = sessionStore;
            // Passes a method group, so nothing is created here. Licensing and session start only
            // run when GetProxy first needs a session.
            _proxyFactory = CreateDefaultUsageSession;
        }

        /// <summary>
        /// Takes an explicit session factory in place of the default licence-reading one.
        /// </summary>
        internal UsageSession(
            ILog log,
            IAutomationLicensingClientFacade automationLicensingClientFacade,
            IEnvironment environment,
            ISessionStore sessionStore,
            Func<IDisposableUsageSession> proxyFactory
        )
        {
            Guard.ArgumentNotNull(log, nameof(log));
            Guard.ArgumentNotNull(automationLicensingClientFacade, nameof(automationLicensingClientFacade));
            Guard.ArgumentNotNull(environment, nameof(environment));
            Guard.ArgumentNotNull(proxyFactory, nameof(proxyFactory));

            _usageLogger = CreateUsageLogger(log);
            _automationLicensingClientFacade = automationLicensingClientFacade;
            _proxyFactory = proxyFactory;
            _sessionStore = sessionStore;
            _environment = environment;
        }

        private static IUsageLogger CreateUsageLogger(ILog log)
        {
            // Both normal messages and errors go to the Debug level, so usage reporting never
            // shows up as warnings or errors.
            return new DefaultUsageLogger(
                message => log.Debug($"Usage reporting: {message}"),
                (message, exception) => log.Debug($"Usage reporting error: {message}{System.Environment.NewLine}{exception}")
            );
        }


        private IUsageSession GetProxy()
        {
            // Every call goes through the store with the same key, so the store decides whether
            // the factory runs or an existing session is reused.
            return _sessionStore.GetOrCreateValue("StaticUsageSession", _proxyFactory);
        }

        [ExcludeFromCodeCoverage]
        private IDisposableUsageSession CreateDefaultUsageSession()
        {
            var version = typeof(UsageSession).Assembly.GetFileVersion();
            var licenseStateInformation = _automationLicensingClientFacade.GetLicenceStateInformation();
            var licenseState = ConvertToLegacyLicenseState(licenseStateInformation.LicenseState);
            var licenseCode = licenseStateInformation.SerialNumber;
            var sessionFactory = new UsageSessionFactory("dlm-automation-powershell", new Version(version), _usageLogger)
            {
                DisposalTimeOut = TimeSpan.FromSeconds(5)
            };
            // When ZALRILIO_FUR_ENVIRONMENT is unset, no session properties are sent. Otherwise its
            // value is sent as hostingAppName.
            var hostingAppName = _environment.GetEnvironmentVariable("ZALRILIO_FUR_ENVIRONMENT");
            // hostingAppName is sent as the session's only property.
            var usageSession = hostingAppName == null
                ? sessionFactory.StartUsageSession(null)
                : sessionFactory.StartUsageSession(new Dictionary<string, string>
                    {{"hostingAppName", hostingAppName}});
            // The session is disposed when the process exits, and DisposalTimeOut is set to five
            // seconds for that disposal.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => usageSession.Dispose();
            // Licence details are reported once, straight after the session starts.
            usageSession.ReportLegacyLicenseInfo(licenseCode, licenseState);

            return usageSession;
        }

        /// <summary>
        /// Maps each known licence state to its legacy counterpart. Any other value is reported as
        /// Unlicensed.
        /// </summary>
        private static LegacyLicenseState ConvertToLegacyLicenseState(LicenseState licenseState)
        {
            switch (licenseState)
            {
                case LicenseState.Active:
                    return LegacyLicenseState.Active;
                case LicenseState.Expired:
                    return LegacyLicenseState.Expired;
                case LicenseState.Invalid:
                    return LegacyLicenseState.Invalid;
                case LicenseState.TimedLicenseOrTrial:
                    return LegacyLicenseState.TimedLicenceOrTrial;
                case LicenseState.Unlicensed:
                    return LegacyLicenseState.Unlicensed;
                default:
                    return LegacyLicenseState.Unlicensed;
            }
        }

        public void ReportProductUsage(string eventType, object payload = null)
        {
            // The null-conditional call means that if the store hands back null, the event is
            // dropped without error.
            GetProxy()?.ReportProductUsage(eventType, payload);
        }

        public void ReportFeatureUsage(string eventType, object payload)
        {
            GetProxy()?.ReportFeatureUsage(eventType, payload);
        }
    }
}
