using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalriLio.Legacy.CommandLine.Rules;

namespace ZalriLio.SQLDataCompare.CommandLine
{
    /// <summary>
    /// Makes the rules of /include:table:&lt;regex&gt;: each applies to every table, and matches a
    /// table whose name, as schema.table or [schema].[table], the regular expression matches
    /// (ignoring case).
    /// </summary>
    internal class TableIncludeRules : IRuleFactory, IRuleMatcherFactory, IRuleMatcher
    {
        internal const string TargetType = "table";

        public List<Rule> CreateRule(RuleType type, IList<string> descriptor)
        {
            // The parts are split at ':', so a regular expression holding ':' comes in several parts.
            string pattern = string.Join(":", descriptor.Skip(1));
            return new List<Rule> { new Rule(type, descriptor[0], null, RuleConstraintType.Matches, pattern) };
        }

        public IRuleMatcher CreateMatcher(Rule rule)
        {
            return this;
        }

        /// <param name="targetValues">The table's schema and name.</param>
        public RuleMatchResult Matches(Rule rule, string target, params object[] targetValues)
        {
            string schema = (string)targetValues[0];
            string name = (string)targetValues[1];
            var regex = new Regex(rule.Value, RegexOptions.IgnoreCase);
            return regex.IsMatch(schema + "." + name) || regex.IsMatch("[" + schema + "].[" + name + "]")
                ? RuleMatchResult.Matches
                : RuleMatchResult.DoesNotMatch;
        }
    }
}
