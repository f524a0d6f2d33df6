using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ZalriLio.Legacy.CommandLine.ArgDefinition;

namespace ZalriLio.Legacy.CommandLine
{
	/// <summary>
	/// The definition of a program's command line, read from an XML spec:
	/// <code>
	/// &lt;commandLineSpec name="..."&gt;
	///   &lt;product/&gt; &lt;copyright/&gt; &lt;additionalCopyright/&gt; &lt;command/&gt; &lt;description/&gt;
	///   &lt;requireOneOf&gt;switch,switch&lt;/requireOneOf&gt;
	///   &lt;exitCodes&gt;&lt;exitCode value="0"&gt;text&lt;/exitCode&gt;...&lt;/exitCodes&gt;
	///   &lt;arguments&gt;&lt;argument name="..." .../&gt;...&lt;/arguments&gt;
	///   &lt;enumerations&gt;&lt;enumeration name="..."&gt;&lt;value user="..."&gt;text&lt;/value&gt;...&lt;/enumeration&gt;&lt;/enumerations&gt;
	/// &lt;/commandLineSpec&gt;
	/// </code>
	/// Each argument is checked as it is read. Arguments are found by name, alias or undocumented
	/// alias, ignoring case.
	/// </summary>
	internal sealed class CommandLineMetaDefinition
	{
		private const string ATTR_NAME = "name";
		private const string ELEMENT_PRODUCT = "product";
		private const string ELEMENT_COPYRIGHT = "copyright";
		private const string ELEMENT_ADDITIONALCOPYRIGHT = "additionalCopyright";
		private const string ELEMENT_COMMAND = "command";
		private const string ELEMENT_DESCRIPTION = "description";
		private const string ELEMENT_REQUIREONEOF = "requireOneOf";
		private const string PATH_EXITCODES = "exitCodes/exitCode";
		private const string PATH_ARGUMENTS = "arguments/argument";
		private const string PATH_ENUMERATIONS = "enumerations/enumeration";

		private readonly XmlElement m_Root;
		private readonly IDictionary<string, ArgumentMetaDefinition> m_Arguments =
			new Dictionary<string, ArgumentMetaDefinition>(StringComparer.InvariantCultureIgnoreCase);
		private readonly IList<ArgumentMetaDefinition> m_OrderedArguments = new List<ArgumentMetaDefinition>();
		private readonly IDictionary<string, EnumMetaDefinition> m_Enumerations =
			new Dictionary<string, EnumMetaDefinition>(StringComparer.InvariantCultureIgnoreCase);
		private readonly List<ExitCodeMetaDefinition> m_ExitCodes = new List<ExitCodeMetaDefinition>();
		private readonly IList<string> m_RequireOneOf;

		internal CommandLineMetaDefinition(Stream metaDefinitionIn)
		{
			var document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(metaDefinitionIn);
			m_Root = document.DocumentElement;
			string specName = m_Root.GetAttribute(ATTR_NAME);

			foreach (XmlElement element in m_Root.SelectNodes(PATH_ENUMERATIONS))
			{
				var enumeration = new EnumMetaDefinition(specName, element);
				m_Enumerations[enumeration.Name] = enumeration;
			}

			foreach (XmlElement element in m_Root.SelectNodes(PATH_ARGUMENTS))
			{
				var argument = new ArgumentMetaDefinition(this, specName, element);
				argument.CheckAllowsValuesComplain();
				argument.CheckRangeComplain();
				m_OrderedArguments.Add(argument);
				m_Arguments[argument.Name] = argument;
				if (argument.HasAlias)
				{
					m_Arguments[argument.Alias] = argument;
				}
				foreach (string alias in argument.UndocumentedAliases)
				{
					m_Arguments[alias] = argument;
				}
			}

			foreach (XmlElement element in m_Root.SelectNodes(PATH_EXITCODES))
			{
				m_ExitCodes.Add(new ExitCodeMetaDefinition(element));
			}
			m_ExitCodes.Sort();

			string requireOneOf = GetText(ELEMENT_REQUIREONEOF);
			if (requireOneOf.Length > 0)
			{
				m_RequireOneOf = new List<string>();
				foreach (string name in requireOneOf.Split(','))
				{
					m_RequireOneOf.Add(name.Trim());
				}
			}
		}

		/// <summary>
		/// The argument with this name or alias, or null.
		/// </summary>
		internal ArgumentMetaDefinition this[string nameOrAlias]
		{
			get
			{
				ArgumentMetaDefinition argument;
				return nameOrAlias != null && m_Arguments.TryGetValue(nameOrAlias, out argument) ? argument : null;
			}
		}

		/// <summary>
		/// Every argument under its name and each of its aliases.
		/// </summary>
		internal IDictionary<string, ArgumentMetaDefinition> Arguments
		{
			get { return m_Arguments; }
		}

		/// <summary>
		/// Every argument once, in the order of the spec.
		/// </summary>
		internal IList<ArgumentMetaDefinition> OrderedArguments
		{
			get { return m_OrderedArguments; }
		}

		/// <summary>
		/// Switches of which at least one must be given, or null when the spec names none.
		/// </summary>
		internal IList<string> RequireOneOf
		{
			get { return m_RequireOneOf; }
		}

		/// <summary>
		/// Exit codes in ascending order.
		/// </summary>
		internal IList<ExitCodeMetaDefinition> DefinedExitCodes
		{
			get { return m_ExitCodes; }
		}

		internal string Product
		{
			get { return GetText(ELEMENT_PRODUCT); }
		}

		internal string Copyright
		{
			get { return GetText(ELEMENT_COPYRIGHT); }
		}

		internal string AdditionalCopyright
		{
			get { return GetText(ELEMENT_ADDITIONALCOPYRIGHT); }
		}

		internal string Command
		{
			get { return GetText(ELEMENT_COMMAND); }
		}

		internal string Description
		{
			get { return GetText(ELEMENT_DESCRIPTION); }
		}

		/// <summary>
		/// The enumeration with this name, or null.
		/// </summary>
		internal EnumMetaDefinition GetEnumeration(string name)
		{
			EnumMetaDefinition enumeration;
			return name != null && m_Enumerations.TryGetValue(name, out enumeration) ? enumeration : null;
		}

		/// <summary>
		/// The trimmed text of a child of the root, or an empty string when it is absent.
		/// </summary>
		private string GetText(string elementName)
		{
			XmlElement element = m_Root[elementName];
			return element == null ? string.Empty : element.InnerText.Trim();
		}
	}
}
