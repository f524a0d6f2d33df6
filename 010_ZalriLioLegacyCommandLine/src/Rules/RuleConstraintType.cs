/*
 * Comparison operators that a rule constraint can use.
 */
namespace ZalriLio.Legacy.CommandLine.Rules
{
	public enum RuleConstraintType
	{
		Equals, NotEquals, LessThan, GreaterThan, LessThanOrEqual, GreaterThanOrEqual, Matches, DoesNotMatch
	}
}
