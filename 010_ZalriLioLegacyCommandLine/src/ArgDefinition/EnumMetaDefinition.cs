/*
 * Parses an enumeration definition from an XML element into a case-insensitive lookup table and a
 * list of its values in document order. The constructor walks the element's child "value" elements
 * and builds an EnumValMetaDefinition for each. It registers that value's user value, its alias
 * and each undocumented alias as keys that all point to the same value object. Every key shares
 * one namespace, so any repeat sets the duplication exit code and throws
 * CommandLineMetaDefinitionException. Lookups go through ContainsValue and the indexer, while help
 * output walks OrderedValues.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
	internal sealed class EnumMetaDefinition : AbstractMetaDefinition
	{
		#region Members

		private const string ATTR_NAME = "name";
		private const string ATTR_OVERRIDE = "override";

		private const string ELEMENT_VALUE = "value";

		private readonly string m_CommandLineSpecName;

		private readonly IDictionary<string, EnumValMetaDefinition> m_Values;

		private readonly IList<EnumValMetaDefinition> m_OrderedValues;

		#endregion // Members

		#region Constructors

		internal EnumMetaDefinition(string cmdLineSpecName,
			XmlElement enumSpec) : base (enumSpec)
		{
			m_CommandLineSpecName = cmdLineSpecName;

			// Keys compare ignoring case, so "Fast", "FAST" and "fast" are one key; a value "Fast"
			// with alias "f" and undocumented aliases "quick;q" yields four keys for one object.
			m_Values = new Dictionary<string, EnumValMetaDefinition>(StringComparer.InvariantCultureIgnoreCase);
			m_OrderedValues = new List<EnumValMetaDefinition>();

			foreach (XmlNode valueNode in Definition.ChildNodes)
			{
				// Text, comment and whitespace nodes are skipped, and the name test is
				// case-sensitive, so only elements named exactly "value" are read.
				if (valueNode is XmlElement)
				{
					XmlElement valueNodeElement = (XmlElement) valueNode;
					if (ELEMENT_VALUE == valueNodeElement.Name)
					{
						EnumValMetaDefinition valSpec = new EnumValMetaDefinition(valueNodeElement);
						// The check must come before insertion because the indexer assignment
						// would silently replace an earlier entry instead of failing; if UserValue
						// is null the dictionary call itself throws ArgumentNullException.
						if (m_Values.ContainsKey(valSpec.UserValue))
						{
                            ExitCode.Value = ExitCodes.ZalriLio_Duplication;
							throw new CommandLineMetaDefinitionException(
								string.Format(ArgDefinitionStrings.ERR_DUPLICATEVALUEORALIAS, valSpec.UserValue, Name));
						}
						m_Values[valSpec.UserValue] = valSpec;

                        // UserAlias will be null if it was not defined
                        // for an enumeration.
                        if (! string.IsNullOrEmpty ( valSpec.UserAlias) )
                        {
                            // An alias is checked against every key so far, including this value's
                            // own user value, so an alias equal to its value in any letter case
                            // also throws.
                            if (m_Values.ContainsKey(valSpec.UserAlias))
                            {
							ExitCode.Value = ExitCodes.ZalriLio_Duplication;
							throw new CommandLineMetaDefinitionException(
								string.Format(ArgDefinitionStrings.ERR_DUPLICATEVALUEORALIAS, valSpec.UserAlias, Name));
                            }
                            m_Values[valSpec.UserAlias] = valSpec;
                        }

						foreach (string alias in valSpec.UserUndocumentedAliases)
						{
							if (m_Values.ContainsKey(alias))
							{
								ExitCode.Value = ExitCodes.ZalriLio_Duplication;
								throw new CommandLineMetaDefinitionException(
									string.Format(ArgDefinitionStrings.ERR_DUPLICATEVALUEORALIAS, alias, Name));
							}

							m_Values[alias] = valSpec;
						}

						// Each value is listed once, in XML order, however many keys point to it.
						m_OrderedValues.Add(valSpec);
					}
				}
			}
		}

		#endregion // Constructors

		#region Properties

		internal string Name
		{
			get { return GetAttributeStringValue(ATTR_NAME); }
		}

		internal string CommandLineSpecName
		{
			get { return m_CommandLineSpecName; }
		}

		internal bool IsOverride
		{
			get { return GetAttributeBooleanValue(ATTR_OVERRIDE, false); }
		}

        #endregion // Properties

        public bool ContainsValue(string valueOrAlias)
        {
            return m_Values.ContainsKey(valueOrAlias);
        }

		public EnumValMetaDefinition this[string valueOrAlias]
		{
			get
			{
				// An unknown key throws KeyNotFoundException, so callers holding unchecked input
				// use ContainsValue first.
				return m_Values[valueOrAlias];
			}
        }

        public IList<EnumValMetaDefinition> OrderedValues
        {
            get
            {
                return m_OrderedValues;
            }
        }
	}
}
