// Stand-in for the usage-reporting client's UsageSessionFactory (ZalriLio.Usage.Client). The real
// client sends usage events to its vendor; this one sends nothing anywhere: each session hands
// every event to the IUsageLogger it was given, from its own sender thread as a client sending in
// the background does (the logger may belong to a cmdlet that is no longer running).

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using ZalriLio.Usage.Client.Licensing;

namespace ZalriLio.Usage.Client
{
    public sealed class UsageSessionFactory
    {
        private readonly string _productId;
        private readonly Version _version;
        private readonly IUsageLogger _logger;

        public UsageSessionFactory(string productId, Version version, IUsageLogger logger)
        {
            _productId = productId ?? throw new ArgumentNullException(nameof(productId));
            _version = version ?? throw new ArgumentNullException(nameof(version));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// The longest a session's Dispose may spend sending what is left; with nothing to send,
        /// it is kept only to be read back.
        /// </summary>
        public TimeSpan DisposalTimeOut { get; set; } = TimeSpan.FromSeconds(10);

        public IDisposableUsageSession StartUsageSession(IDictionary<string, string> sessionProperties)
        {
            var properties = sessionProperties == null
                ? ""
                : string.Join(", ", sessionProperties.Select(p => $"{p.Key}={p.Value}"));
            _logger.Info($"Session started: {_productId} {_version} [{properties}]");
            return new LoggingUsageSession(_logger, DisposalTimeOut);
        }

        private sealed class LoggingUsageSession : IDisposableUsageSession
        {
            private readonly IUsageLogger _logger;
            private readonly TimeSpan _disposalTimeOut;
            private readonly BlockingCollection<string> _outbox = new BlockingCollection<string>();
            private readonly Thread _sender;
            private bool _disposed;

            public LoggingUsageSession(IUsageLogger logger, TimeSpan disposalTimeOut)
            {
                _logger = logger;
                _disposalTimeOut = disposalTimeOut;
                _sender = new Thread(() =>
                {
                    foreach (var message in _outbox.GetConsumingEnumerable())
                        _logger.Info(message);
                }) { IsBackground = true, Name = "Usage reporting" };
                _sender.Start();
            }

            public void ReportProductUsage(string eventType, object payload = null)
            {
                Record($"Product usage: {eventType}");
            }

            public void ReportFeatureUsage(string eventType, object payload)
            {
                Record($"Feature usage: {eventType}");
            }

            /// <summary>
            /// The serial number itself is not written down, only whether there is one.
            /// </summary>
            public void ReportLegacyLicenseInfo(string serialNumber, LegacyLicenseState licenseState)
            {
                Record($"Licence state: {licenseState}, serial number {(string.IsNullOrEmpty(serialNumber) ? "none" : "given")}");
            }

            /// <summary>
            /// Only the non-identifiable figures are written down, never the identifiable ones.
            /// </summary>
            public void ReportLicenceInfomation(IDictionary<string, object> identifiableInformation, IDictionary<string, object> nonIdentifiableInformation)
            {
                var figures = nonIdentifiableInformation == null
                    ? ""
                    : string.Join(", ", nonIdentifiableInformation.Select(p => $"{p.Key}={p.Value}"));
                Record($"Licence information: [{figures}]");
            }

            public void Dispose()
            {
                lock (_outbox)
                {
                    if (_disposed)
                        return;
                    _disposed = true;
                    _outbox.CompleteAdding();
                }
                _sender.Join(_disposalTimeOut);
                _logger.Info("Session ended");
            }

            private void Record(string message)
            {
                lock (_outbox)
                {
                    if (!_disposed)
                    {
                        _outbox.Add(message);
                        return;
                    }
                }
                _logger.Error($"Not recorded, the session has ended: {message}", new ObjectDisposedException(nameof(IUsageSession)));
            }
        }
    }
}
