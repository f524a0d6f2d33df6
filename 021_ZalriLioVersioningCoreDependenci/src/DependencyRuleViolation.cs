/*
 * Holds one violation found by the rules here. Description can be set but not read from outside,
 * so it shows up only in ToString.
 */
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.Dependencies
{
    internal class DependencyRuleViolation : IDependencyRuleViolation
    {
        public IDatabaseObject DependentObject { get; set; }

        public IDatabaseObject Dependency { get; set; }

        public string Description { private get; set; }

        public override string ToString()
        {
            // Prints as, for example, "A depends on B (Table depends on function)".
            return string.Format("{0} depends on {1} ({2})", DependentObject.FullyQualifiedName, Dependency.FullyQualifiedName, Description);
        }
    }
}
