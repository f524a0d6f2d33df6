/*
 * Combines several dependency rules into one, so a caller checks a single rule and gets the
 * violations of every added rule, in the order the rules were added.
 */
using System.Collections.Generic;
using System.Linq;
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.Dependencies
{
    public class CompositeDependencyRule : IDependencyRule
    {
        private readonly IList<IDependencyRule> _rules = new List<IDependencyRule>();
        public IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject, IEnumerable<IDatabaseObject> dependencies)
        {
            // SelectMany is deferred, so a rule added before the result is enumerated is still
            // applied.
            return _rules.SelectMany(rule => rule.GetRuleViolations(dependentObject, dependencies));
        }

        public void AddRule(IDependencyRule rule)
        {
            _rules.Add(rule);
        }
    }
}
