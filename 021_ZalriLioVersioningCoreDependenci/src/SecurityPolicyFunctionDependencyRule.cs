/*
 * Reports each function that a security policy depends on as a violation; dependent objects of any
 * other type yield nothing.
 */
using System.Collections.Generic;
using System.Linq;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.Dependencies
{
    public class SecurityPolicyFunctionDependencyRule : IDependencyRule
    {
        public IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject, IEnumerable<IDatabaseObject> dependencies)
        {
            // This is an iterator, so the type check runs only when the result is enumerated.
            if (dependentObject.Type != DatabaseObjectType.SecurityPolicy)
                yield break;

            // Each dependency typed Function gives its own violation, so a repeated dependency
            // gives repeated violations.
            foreach (var tableFunction in dependencies.Where(o => o.Type == DatabaseObjectType.Function))
            {
                yield return new DependencyRuleViolation
                {
                    DependentObject = dependentObject, 
                    Dependency = tableFunction,
                    Description = "Security policy depends on function"
                };
            }
        }
    }
}
