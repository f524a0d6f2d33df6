/*
 * Picks the IRuleMatcher to use for a given rule.
 */
namespace ZalriLio.Legacy.CommandLine.Rules
{
	public interface IRuleMatcherFactory
	{
		IRuleMatcher CreateMatcher(Rule rule);
	}
}
