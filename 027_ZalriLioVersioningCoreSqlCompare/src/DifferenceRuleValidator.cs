/*
 * Tells whether a difference involves any object named as the dependency in a rule violation,
 * checking the difference's object on both sides. A null violation list means no violations.
 */
using System.Collections.Generic;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Core.Dependencies;
using System.Linq;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    public static class DifferenceRuleValidator
    {
        public static bool IsBoundToDependentObjects(IDatabaseDifference diff,
            IEnumerable<IDependencyRuleViolation> dependencyRuleViolations)
        {
            if (dependencyRuleViolations == null)
            {
                return false;
            }
            // An empty list also gives false, because Any finds no match.
            return dependencyRuleViolations.Any(violation => violation.Dependency.Equals(diff.ObjectIn1) ||
                                                             violation.Dependency.Equals(diff.ObjectIn2));
        }
    }
}
