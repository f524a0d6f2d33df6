/*
 * Wraps a provider path that PowerShell resolved from a cmdlet argument and that passed a check
 * for characters invalid in file names or paths. ParseAndValidateParameterValue unwraps a PSObject
 * and resolves the text through the session state, which may throw TerminatingException for
 * non-file-system paths. It then checks the characters with IsPath. Validation failures raise
 * ValidationMetadataException, so PowerShell argument validation can report them. The private
 * constructor rejects blank values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Text.RegularExpressions;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;

namespace ZalriLio.DLMAutomation.PowerShell
{
    public class PSPath
    {
        //based on https://github.com/PowerShell/PowerShell/blob/master/src/System.Management.Automation/engine/runtime/Operations/PathOps.cs
        private static readonly ICollection<char> InvalidPathChars =
            new HashSet<char>(Path.GetInvalidFileNameChars()
            .Concat(Path.GetInvalidPathChars())
            .Where(ch => ch != '\\' && ch != '/'));

        public readonly string Value;

        private PSPath(string value)
        {
            if (String.IsNullOrWhiteSpace(value))
                throw new ArgumentException("value cannot be null, empty or contain only whitespace", nameof(value));

            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }

        public static PSPath ParseAndValidateParameterValue(object parameterValue, ISessionState sessionState)
        {
            if (parameterValue == null)
                throw new ValidationMetadataException("ArgumentIsEmpty");

            var psObject = parameterValue as PSObject;
            if (psObject != null)
                parameterValue = psObject.BaseObject;

            var parameterValueAsString = parameterValue.ToString();
            // Maps a PowerShell path, including relative or drive-qualified forms, to a provider
            // path; the target does not have to exist.
            var path = sessionState.GetUnresolvedProviderPathFromPSPath(parameterValueAsString);

            if (!IsPath(path))
                throw new ValidationMetadataException("UnsupportedArgumentType");

            return new PSPath(path);
        }

        public static bool IsPath(string input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            input = input.Trim();

            // Strips a leading drive such as "C:" because ':' counts as invalid. After trimming,
            // "C:\db\x.sql" is checked as "\db\x.sql", while "a:b:c" still fails on its second
            // colon.
            if (new Regex("^[a-zA-Z]:").IsMatch(input))
                input = input.Substring(2);

            return input.All(ch => !InvalidPathChars.Contains(ch));
        }
    }
}
