/*
 * Three-way outcome of matching a rule against a target.
 */
namespace ZalriLio.Legacy.CommandLine.Rules
{
	public enum RuleMatchResult
	{
		Matches, DoesNotMatch, DoesNotApply
	}
}
