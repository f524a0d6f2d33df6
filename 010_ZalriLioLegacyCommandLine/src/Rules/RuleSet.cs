using System;
using System.Collections;
using System.Collections.Generic;
using ZalriLio.Legacy.CommandLine.ArgDefinition;

namespace ZalriLio.Legacy.CommandLine.Rules
{
	/// <summary>
	/// The include and exclude rules of a command line, grouped by target type. Each value of
	/// /include and /exclude, as its list of parts, is turned into rules by the rule factory, and
	/// each rule gets its matcher from the matcher factory.
	/// </summary>
	public class RuleSet
	{
		private readonly IDictionary<string, TargetTypeRules> m_Rules =
			new Dictionary<string, TargetTypeRules>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>Copy constructor: each target type's rules are cloned.</summary>
		public RuleSet(RuleSet original)
		{
			foreach (KeyValuePair<string, TargetTypeRules> pair in original.m_Rules)
			{
				m_Rules[pair.Key] = (TargetTypeRules) pair.Value.Clone();
			}
		}

		public RuleSet(Parameters parameters, IRuleFactory ruleFactory, IRuleMatcherFactory matcherFactory)
		{
			AddRules(RuleType.Include, parameters[CommonArguments.INCLUDE], ruleFactory, matcherFactory);
			AddRules(RuleType.Exclude, parameters[CommonArguments.EXCLUDE], ruleFactory, matcherFactory);
		}

		/// <summary>
		/// The rules for a target type, or null when there are none.
		/// </summary>
		public TargetTypeRules this[string targetType]
		{
			get
			{
				TargetTypeRules rules;
				return m_Rules.TryGetValue(targetType, out rules) ? rules : null;
			}
		}

		private void AddRules(RuleType type, object values, IRuleFactory ruleFactory, IRuleMatcherFactory matcherFactory)
		{
			if (values == null)
			{
				return;
			}

			// One value is a string; several are a list, in which each value of a compound
			// switch is the list of its parts.
			IList list = values as IList ?? new ArrayList { values };

			foreach (object value in list)
			{
				var descriptor = new List<string>();
				if (value is IList)
				{
					foreach (object part in (IList) value)
					{
						descriptor.Add(part.ToString());
					}
				}
				else
				{
					descriptor.Add(value.ToString());
				}

				foreach (Rule rule in ruleFactory.CreateRule(type, descriptor))
				{
					rule.Matcher = matcherFactory.CreateMatcher(rule);
					TargetTypeRules rules;
					if (!m_Rules.TryGetValue(rule.TargetType, out rules))
					{
						rules = new TargetTypeRules(rule.TargetType);
						m_Rules[rule.TargetType] = rules;
					}
					rules.AddRule(rule);
				}
			}
		}
	}
}
