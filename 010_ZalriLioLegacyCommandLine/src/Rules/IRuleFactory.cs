/*
 * Builds include or exclude rules from a list of descriptor strings.
 */
using System.Collections.Generic;

namespace ZalriLio.Legacy.CommandLine.Rules
{
	public interface IRuleFactory
	{
		List<Rule> CreateRule(RuleType type, IList<string> descriptor);
	}
}
