/*
 * Parses text into a WarningSeverity, ignoring case and falling back to High.
 */
using System;

namespace ZalriLio.DLMAutomation.Shared.Domain
{
    public static class WarningSeverityExtensions
    {
        public static WarningSeverity ToWarningSeverity(this string value)
        {
            WarningSeverity result;

            // Null, empty or unknown text fails and becomes High. Numeric text such as "2" parses
            // to Medium.
            if (!Enum.TryParse(value, true, out result))
                result = WarningSeverity.High;

            return result;
        }
    }
}
