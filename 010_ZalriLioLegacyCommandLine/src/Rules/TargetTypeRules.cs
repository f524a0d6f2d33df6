using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.Legacy.CommandLine.Rules
{
    /// <summary>
    /// Object to collate rules for a specific target.
    /// </summary>
    public class TargetTypeRules : ICloneable
    {
        /// <summary>
        /// Rules in this object all share one target type, which AddRule enforces by comparing
        /// names case-insensitively.
        /// </summary>
        private readonly string m_TargetType;
        private readonly IList<Rule> m_GlobalIncludes;
        private readonly IList<Rule> m_GlobalExcludes;
        /// <summary>
        /// Keyed by rule target with an invariant, case-insensitive comparer, so "IncludeFile" and
        /// "includefile" share one list.
        /// </summary>
        private readonly IDictionary<string, IList<Rule>> m_Includes;
        private readonly IDictionary<string, IList<Rule>> m_Excludes;

        /// <summary>
        /// Copy constructor used by Clone. The lists, dictionaries and per-target lists are all
        /// new, so adding a rule to either object leaves the other as it was.
        /// </summary>
        internal TargetTypeRules(TargetTypeRules original)
        {
            m_TargetType = original.m_TargetType;

            m_GlobalIncludes = new List<Rule>(original.m_GlobalIncludes);
            m_GlobalExcludes = new List<Rule>(original.m_GlobalExcludes);

            m_Includes = original.m_Includes.ToDictionary(pair => pair.Key, pair => (IList<Rule>)new List<Rule>(pair.Value), StringComparer.InvariantCultureIgnoreCase);
            m_Excludes = original.m_Excludes.ToDictionary(pair => pair.Key, pair => (IList<Rule>)new List<Rule>(pair.Value), StringComparer.InvariantCultureIgnoreCase);
        }

        internal TargetTypeRules(string targetType)
        {
            m_TargetType = targetType;

            m_GlobalIncludes = new List<Rule>();
            m_GlobalExcludes = new List<Rule>();

            m_Includes = new Dictionary<string, IList<Rule>>(StringComparer.InvariantCultureIgnoreCase);
            m_Excludes = new Dictionary<string, IList<Rule>>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The total number of <see cref="Rule"/>s for the target type.
        /// </summary>
        public int Count
        {
            get { return m_GlobalExcludes.Count + m_GlobalIncludes.Count + m_Includes.Values.Sum(list => list.Count) + m_Excludes.Values.Sum(list => list.Count); }
        }

        internal void AddRule(Rule rule)
        {
            // ToLower uses the current culture, unlike the invariant comparer on the dictionaries,
            // so the check and the lookups can disagree for culture-sensitive letters.
            if (rule.TargetType.ToLower() != m_TargetType.ToLower())
            {
                throw new ArgumentOutOfRangeException(
                    "rule", rule.TargetType, String.Format(RulesStrings.ERR_INVALIDTARGETTYPE, rule.TargetType, m_TargetType));
            }

            IList<Rule> globalRuleList;
            IDictionary<string, IList<Rule>> ruleMap;
            switch (rule.Type)
            {
                case RuleType.Include:
                    globalRuleList = m_GlobalIncludes;
                    ruleMap = m_Includes;
                    break;
                // Any rule type other than Include is filed as an exclude.
                default:
                    globalRuleList = m_GlobalExcludes;
                    ruleMap = m_Excludes;
                    break;
            }

            // Only the writes are locked; the indexer and ShouldInclude read without the lock, so
            // reading while another thread adds rules is not covered.
            lock (this)
            {
                if (rule.IsGlobal)
                {
                    globalRuleList.Add(rule);
                }
                else
                {
                    IList<Rule> list;
                    // The first rule for a target creates its list; later rules for the same
                    // target, in any letter case, append to it.
                    if (!ruleMap.TryGetValue(rule.Target, out list))
                    {
                        list = new List<Rule>();
                        ruleMap[rule.Target] = list;
                    }
                    list.Add(rule);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="Rule"/>s matching the specified <paramref name="type"/> and <paramref name="target"/>.
        /// </summary>
        /// <param name="type">A <see cref="RuleType"/> specifying the type of <see cref="Rule"/> to retrieve.</param>
        /// <param name="target">A string specifying the target (i.e. <see cref="ICommandLineArguments"/> property) to retrieve.
        /// A target can be either a specific target, such as "IncludeFile" or a global target, represented by <see cref="CommandLineRules.GlobalTarget"/>.</param>
        public IList<Rule> this[RuleType type, string target]
        {
            get
            {
                IDictionary<string, IList<Rule>> includeExcludeMap = type == RuleType.Include ? m_Includes : m_Excludes;
                IList<Rule> ruleList;
                IList<Rule> globalList = type == RuleType.Include ? m_GlobalIncludes : m_GlobalExcludes;

                // Global rules come first, then target-specific ones, in insertion order. A new
                // list is returned each time, so callers may change it without touching the stored
                // rules.
                return globalList.Concat(includeExcludeMap.TryGetValue(target, out ruleList) ? ruleList : new List<Rule>()).ToList();
            }
        }

        /// <summary>
        /// Given a target value, evaluates include/exclude <see cref="Rule"/>s in order to determine whether the value should be considered.
        /// </summary>
        /// <param name="isIncludedInProject">A flag indicating whether the target is included in the project.
        /// If this is false the target will only be included if there are applicable rules requiring its inclusion.</param>
        /// <param name="target">A string specifying the <see cref="Rule"/> target.</param>
        /// <param name="targetValue">The value of the specified target.  The type of the value will depend on the <see cref="Rule.Target"/> type.</param>
        /// <returns><c>true</c> if the value should be included, <c>false</c> otherwise.</returns>
        /// <seealso cref="ShouldInclude(string,object[])"/>
        public bool ShouldInclude(bool isIncludedInProject, string target, params object[] targetValue)
        {
            // Items not in the project need a matching include rule. Items already in the project
            // are kept unless an exclude rule matches.
            if (!isIncludedInProject)
            {
                return IsIncluded(false, target, targetValue) && !IsExcluded(false, target, targetValue);
            }

            return !IsExcluded(false, target, targetValue);
        }

        /// <summary>
        /// Given a target value, evaluates include/exclude <see cref="Rule"/>s in order to determine whether the value should be considered.
        /// </summary>
        /// <param name="target">A string specifying the <see cref="Rule"/> target.</param>
        /// <param name="targetValue">The value of the specified target.  The type of the value will depend on the <see cref="Rule.Target"/> type.</param>
        /// <returns><c>true</c> if the value should be included, <c>false</c> otherwise.</returns>
        /// <seealso cref="ShouldInclude(bool,string,object[])"/>
        public bool ShouldInclude(string target, params object[] targetValue)
        {
            // This overload treats the item as included unless include rules exist and none of
            // them match or declare themselves not applicable.
            return IsIncluded(true, target, targetValue) && !IsExcluded(false, target, targetValue);
        }

        /// <summary>
        /// Returns true if any include rule matches, or if every rule reports DoesNotApply. With no
        /// rules at all, the flag decides.
        /// </summary>
        internal bool IsIncluded(bool isIncludedInProject, string target, params object[] targetValue)
        {
            var includes = this[RuleType.Include, target];

            // If there are no include rules, fall back to the project inclusion flag.
            if (includes.Count == 0)
            {
                return isIncludedInProject;
            }

            // If there are include rules, we need to check each one.
            int numNotApplicable = 0;
            foreach (var rule in includes)
            {
                // A rule that applies but does not match is counted neither way, so it alone makes
                // the result false unless another rule matches.
                switch (rule.Matcher.Matches(rule, target, targetValue))
                {
                    case RuleMatchResult.Matches: return true; // We've found a rule that matches, so we can return early
                    case RuleMatchResult.DoesNotApply: numNotApplicable++; break;
                }
            }

            // If the number of rules which don't apply to this activity is equal to the total number of rules,
            // then we should treat the activity as being included.
            return includes.Count == numNotApplicable;
        }

        /// <summary>
        /// All callers here pass false, so having no exclude rules means the item is not excluded.
        /// </summary>
        internal bool IsExcluded(bool isIncludedInProject, string target, params object[] targetValue)
        {
            var excludes = this[RuleType.Exclude, target];

            if (excludes.Count == 0)
            {
                return isIncludedInProject;
            }

            foreach (var rule in excludes)
            {
                if (rule.Matcher.Matches(rule, target, targetValue) == RuleMatchResult.Matches)
                {
                    return true;
                }
            }

            return false;
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of the <see cref="TargetTypeRules"/> object.
        /// </summary>
        /// <returns>A copy of the <see cref="TargetTypeRules"/> object.</returns>
        public Object Clone()
        {
            return new TargetTypeRules(this);
        }

        #endregion
    }
}
