/*
 * Validates feature usage event names against a fixed lowercase naming pattern and then forwards
 * the event and payload unchanged to the usage session.
 */
using System.Text.RegularExpressions;
using ZalriLio.Usage.Client;

namespace ZalriLio.DLMAutomation.Shared.FUR
{
    internal class FeatureUsageReporter : IFeatureUsageReporter
    {
        /// <summary>
        /// Names are lowercase letters and digits, in segments joined by single '-' or '.'
        /// characters. "database.tests-run" passes, while "Database.Tests", "a..b" and "a." do not.
        /// (?n) only makes the group non-capturing.
        /// </summary>
        private const string EventTypeNamePattern = "(?n)^[a-z0-9]+([\\-\\.][a-z0-9]+)*$";

        private readonly IUsageSession _usageSession;

        public FeatureUsageReporter(IUsageSession usageSession)
        {
            Guard.ArgumentNotNull(usageSession, nameof(usageSession));
            _usageSession = usageSession;
        }

        public void ReportFeatureUsage(string eventType, object payload)
        {
            Guard.ArgumentNotNull(eventType, nameof(eventType));
            // The match is checked before forwarding, so a badly formed name never reaches the
            // session.
            Guard.ArgumentSatisfies(Regex.IsMatch(eventType, EventTypeNamePattern), nameof(eventType),
                $"{eventType} does not match {EventTypeNamePattern}");

            _usageSession.ReportFeatureUsage(eventType, payload);
        }
    }
}
