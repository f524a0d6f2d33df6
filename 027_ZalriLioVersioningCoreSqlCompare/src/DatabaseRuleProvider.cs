/*
 * Builds one composite dependency rule from three rules: the table function rule, a schema-bound
 * rule built from the database's schema-bound objects, and the security policy function rule.
 */
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Core.Dependencies;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    public static class DatabaseRuleProvider
    {
        public static IDependencyRule CreateCombinedRule(IDatabase database)
        {
            var combinedRule = new CompositeDependencyRule();
            combinedRule.AddRule(new TableFunctionDependencyRule());
            // Only the schema-bound rule needs data from the database; the other two rules are
            // created without arguments.
            var schemaBoundObjects = database.GetSchemaBoundObjects();
            combinedRule.AddRule(new SchemaBoundDependencyRule(schemaBoundObjects));
            combinedRule.AddRule(new SecurityPolicyFunctionDependencyRule());
            return combinedRule;
        }
    }
}
