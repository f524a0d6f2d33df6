/*
 * Reports each function that a table depends on as a violation; dependent objects of any other
 * type yield nothing.
 */
using System.Collections.Generic;
using System.Linq;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.Dependencies
{
    public class TableFunctionDependencyRule : IDependencyRule
    {
        public IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject, IEnumerable<IDatabaseObject> dependencies)
        {
            // This is an iterator, so the check runs only when the result is enumerated.
            if (dependentObject.Type != DatabaseObjectType.Table)
                yield break;

            // Dependencies of other types are skipped. Each function found yields one violation.
            foreach (var tableFunction in dependencies.Where(o => o.Type == DatabaseObjectType.Function))
            {
                yield return new DependencyRuleViolation
                {
                    DependentObject = dependentObject, 
                    Dependency = tableFunction,
                    Description = "Table depends on function"
                };
            }
        }
    }
}
