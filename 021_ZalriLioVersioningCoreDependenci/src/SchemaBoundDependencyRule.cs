/*
 * Flags dependencies between schema-bound objects. A violation is reported only when both the
 * dependent object and a dependency are in the set given at construction.
 */
using System.Collections.Generic;
using System.Linq;
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.Dependencies
{
    public class SchemaBoundDependencyRule : IDependencyRule
    {
        private readonly HashSet<IDatabaseObject> _schemaBoundObjectSet;

        public SchemaBoundDependencyRule(IEnumerable<IDatabaseObject> getSchemaBoundObjects)
        {
            // The set is filled when the rule is built, so later changes to the source sequence
            // are not seen.
            _schemaBoundObjectSet = new HashSet<IDatabaseObject>(getSchemaBoundObjects);
        }

        public IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject, IEnumerable<IDatabaseObject> dependencies)
        {
            if(!_schemaBoundObjectSet.Contains(dependentObject))
                yield break;

            // For example, with the set {A, B} and A depending on B and C, only A→B yields a
            // violation.
            foreach (var dependency in dependencies.Where(_schemaBoundObjectSet.Contains))
            {
                yield return new DependencyRuleViolation
                {
                    DependentObject = dependentObject, 
                    Dependency = dependency,
                    Description = "Schema bound objects depend on each other"
                };
            }
        }
    }
}
