/*
 * Checks a database against a dependency rule. It maps the database's objects, groups their
 * depends-on relationships by dependent object, and yields each violation the rule reports for
 * each group. Nothing runs until the caller starts enumerating the result.
 */
using System.Collections.Generic;
using System.Linq;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Core.Dependencies;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    public static class DatabaseRuleValidator
    {
        public static IEnumerable<IDependencyRuleViolation> FindRuleViolations(
            IDatabase database,
            IDependencyRule rule
            )
        {
            var objectMap = database.GetObjectMap();
            var dependsOnRelationships = DependencyProvider.GetDependsOnRelationships(database, objectMap);

            foreach (var grouping in dependsOnRelationships)
            {
                var dependencies = grouping.AsEnumerable();
                // ToList runs the rule over the whole group before any of that group's violations
                // are yielded.
                var ruleProblems = rule.GetRuleViolations(grouping.Key, dependencies).ToList();
                foreach (var problem in ruleProblems)
                {
                    yield return problem;
                }
            }
        }
    }
}
