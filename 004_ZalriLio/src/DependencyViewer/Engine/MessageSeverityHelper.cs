using System;
using System.Resources;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// This type supports the ZalriLio.DependencyViewer.Engine infrastructure and is not intended to be used directly from your code.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class MessageSeverityHelper
    {
        private static readonly ResourceManager s_Resources = new ResourceManager(typeof(MessageSeverityHelper));

        private const string SEVERITY_EXTRAINFO = "SEVERITY_EXTRAINFO";
        private const string SEVERITY_INFO = "SEVERITY_INFO";
        private const string SEVERITY_WARNING = "SEVERITY_WARNING";
        private const string SEVERITY_NONCRITICALERROR = "SEVERITY_NONCRITICALERROR";
        private const string SEVERITY_CRITICALERROR = "SEVERITY_CRITICALERROR";

        private const string DESCRIPTION_EXTRAINFO = "DESCRIPTION_EXTRAINFO";
        private const string DESCRIPTION_INFO = "DESCRIPTION_INFO";
        private const string DESCRIPTION_WARNING = "DESCRIPTION_WARNING";
        private const string DESCRIPTION_NONCRITICALERROR = "DESCRIPTION_NONCRITICALERROR";
        private const string DESCRIPTION_CRITICALERROR = "DESCRIPTION_CRITICALERROR";

        private MessageSeverityHelper() { }

        /// <summary>
        /// Get a localized string representing the supplied severity.
        /// </summary>
        /// <param name="severity">MessageSeverity enum value to get string for.</param>
        /// <returns>Localized string.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Exception is thrown if severity parameter is invalid.</exception>
        public static string GetLocalizedString(MessageSeverity severity)
        {
            switch (severity)
            {
                case MessageSeverity.ExtraInformation: return s_Resources.GetString(SEVERITY_EXTRAINFO);
                case MessageSeverity.Information: return s_Resources.GetString(SEVERITY_INFO);
                case MessageSeverity.Warning: return s_Resources.GetString(SEVERITY_WARNING);
                case MessageSeverity.NonCriticalError: return s_Resources.GetString(SEVERITY_NONCRITICALERROR);
                case MessageSeverity.CriticalError: return s_Resources.GetString(SEVERITY_CRITICALERROR);
                default: throw new ArgumentOutOfRangeException("severity");
            }
        }

        /// <summary>
        /// Get a long, localized string description to go with the supplied severity.
        /// </summary>
        /// <param name="severity">MessageSeverity enum value to get description for.</param>
        /// <returns>Localized string describing supplied severity.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Exception is thrown if severity parameter is invalid.</exception>
        public static string GetLocalizedVerboseDescription(MessageSeverity severity)
        {
            switch (severity)
            {
                case MessageSeverity.ExtraInformation: return s_Resources.GetString(DESCRIPTION_EXTRAINFO);
                case MessageSeverity.Information: return s_Resources.GetString(DESCRIPTION_INFO);
                case MessageSeverity.Warning: return s_Resources.GetString(DESCRIPTION_WARNING);
                case MessageSeverity.NonCriticalError: return s_Resources.GetString(DESCRIPTION_NONCRITICALERROR);
                case MessageSeverity.CriticalError: return s_Resources.GetString(DESCRIPTION_CRITICALERROR);
                default: throw new ArgumentOutOfRangeException("severity");
            }
        }
    }
}
