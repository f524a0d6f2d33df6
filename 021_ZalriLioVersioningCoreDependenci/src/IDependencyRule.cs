/*
 * A rule that reports which of an object's dependencies break it.
 */
using System.Collections.Generic;
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.Dependencies
{
    public interface IDependencyRule
    {
        IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject, IEnumerable<IDatabaseObject> dependencies);
    }
}
