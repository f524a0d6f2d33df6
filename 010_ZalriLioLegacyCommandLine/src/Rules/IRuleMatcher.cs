/*
 * Tests a rule against a target and values: matches, doesn't, or doesn't apply.
 */
namespace ZalriLio.Legacy.CommandLine.Rules
{
	public interface IRuleMatcher
	{
		RuleMatchResult Matches(Rule rule, string target, params object[] targetValues);
	}
}
