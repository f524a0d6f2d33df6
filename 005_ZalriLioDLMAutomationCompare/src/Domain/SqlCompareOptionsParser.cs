/*
 * Parses a user-supplied string of compare options on top of a base set and enforces rules on the
 * result. Blank or whitespace input returns the base options unchanged. Otherwise the string is
 * combined with the base options. Invalid names or the AddDatabaseUseStatement option end the run
 * with a terminating exception, while ambiguous options only produce one joined warning.
 */
using System;
using System.Linq;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Compare.Domain
{
    internal class SqlCompareOptionsParser : ISqlCompareOptionsParser
    {
        private readonly ILog _log;

        public SqlCompareOptionsParser(ILog log)
        {
            Guard.ArgumentNotNull(log, nameof(log));

            _log = log;
        }

        public Options ParseSqlCompareOptionsParameter(string optionsString, Options baseOptions)
        {
            if (string.IsNullOrWhiteSpace(optionsString)) return baseOptions;

            var parameterOptions = new Options(optionsString, baseOptions.CompareOptions);

            if (parameterOptions.InvalidOptions.Any())
                throw TerminatingException.New(CoreErrors.InvalidSqlCompareOptionsParameter, null, optionsString,
                    string.Join(", ", parameterOptions.InvalidOptions));

            // The check runs on the parsed options rather than the raw string.
            if (parameterOptions.CompareOptions.Contains("AddDatabaseUseStatement"))
                throw TerminatingException.New(CoreErrors.ForbiddenAddDatabaseUseStatementOption, null, optionsString);

            if (parameterOptions.AmbiguousOptions.Any())
            {
                // Each entry pairs an option name with whether it ends up applied, so ("Foo",
                // false) yields "...option 'Foo'. Option will be excluded."
                var ambiguousOptionMessages = parameterOptions.AmbiguousOptions.Select(x =>
                    $"Ambiguous intention for Compare option '{x.Item1}'. Option will be {(x.Item2 ? "included" : "excluded")}.");

                _log.Warning(string.Join(Environment.NewLine, ambiguousOptionMessages));
            }

            return parameterOptions;
        }
    }
}
