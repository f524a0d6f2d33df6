using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Shared.Domain;
using ZalriLio.DLMAutomation.Shared.Errors;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    /// <summary>
    /// Determines whether a list of warnings includes any at or above a supplied level.
    /// </summary>
    public class WarningsAborter
    {
        private readonly WarningSeverity m_MinimumWarningLevel;

        /// <summary>
        /// The warnings aborter constructor.
        /// </summary>
        /// <param name="minimumWarningLevel">The minimum warning level to abort.</param>
        public WarningsAborter(WarningSeverity minimumWarningLevel)
        {
            m_MinimumWarningLevel = minimumWarningLevel;
        }

        /// <summary>
        /// Aborts if any of the warnings is at or above the minimum warning level.
        /// </summary>
        /// <param name="warnings">The warnings to check.</param>
        /// <param name="targetObject">The target of the operation that was aborted, if there is one.</param>
        public void AbortIfWarningsAboveMinimum(IEnumerable<Warning> warnings, object targetObject)
        {
            // A warning at exactly the minimum level counts, despite the method name. For example,
            // with a minimum of Medium, a Medium warning aborts.
            var warningsAboveMinimum = warnings.Where(w => w.Severity >= m_MinimumWarningLevel).ToList();
            if (warningsAboveMinimum.Any())
            {
                // All matching warnings go into one exception, one per line, so the user sees
                // every cause at once.
                throw TerminatingException.New(CoreErrors.AbortOnWarnings, null, targetObject, string.Join(System.Environment.NewLine, warningsAboveMinimum));
            }
        }
    }
}
