namespace ZalriLio.Legacy.CommandLine.Rules
{
	/// <summary>
	/// One include or exclude rule made by an IRuleFactory from an /include or /exclude value. It
	/// applies to objects of TargetType; a rule with no Target applies to every target of that
	/// type. RuleSet gives it the Matcher that decides whether a value meets its Constraint and
	/// Value.
	/// </summary>
	public class Rule
	{
		private readonly RuleType m_Type;
		private readonly string m_TargetType;
		private readonly string m_Target;
		private readonly RuleConstraintType m_Constraint;
		private readonly string m_Value;

		public Rule(RuleType type, string targetType, string target, RuleConstraintType constraint, string value)
		{
			m_Type = type;
			m_TargetType = targetType;
			m_Target = target;
			m_Constraint = constraint;
			m_Value = value;
		}

		public RuleType Type
		{
			get { return m_Type; }
		}

		public string TargetType
		{
			get { return m_TargetType; }
		}

		public string Target
		{
			get { return m_Target; }
		}

		public bool IsGlobal
		{
			get { return string.IsNullOrEmpty(m_Target); }
		}

		public RuleConstraintType Constraint
		{
			get { return m_Constraint; }
		}

		public string Value
		{
			get { return m_Value; }
		}

		public IRuleMatcher Matcher { get; internal set; }
	}
}
