/*
 * Whether a rule includes or excludes what it matches.
 */
namespace ZalriLio.Legacy.CommandLine.Rules
{
	public enum RuleType
	{
		Include, Exclude
	}
}
