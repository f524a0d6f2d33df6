/*
 * Pairs a dependent database object with the dependency that breaks a rule.
 */
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.Dependencies
{
    public interface IDependencyRuleViolation
    {
        IDatabaseObject DependentObject { get; }
        IDatabaseObject Dependency { get;  }
        }
}
