/*
 * Wraps one enumeration "value" XML element and reads its attributes each time a property is read,
 * with no caching: the user-facing value, an optional alias, a list of hidden aliases, the
 * deprecated flag and, as the description, the element's text.
 */
using System;
using System.Xml;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
	internal sealed class EnumValMetaDefinition : AbstractMetaDefinition
	{
		#region Members

		private const string ATTR_USER = "user";
		private const string ATTR_ALIAS = "alias";
		private const string ATTR_UNDOCUMENTED_ALIASES = "undocumentedaliases";
		private const string ATTR_DEPRECATED = "deprecated";

		#endregion // Members

		#region Constructors

		internal EnumValMetaDefinition(XmlElement enumValSpec) : base (enumValSpec)
		{
            // Nothing
		}

		#endregion // Constructors

		#region Properties

		internal string UserValue
		{
			get { return GetAttributeStringValue(ATTR_USER); }
        }

        internal string UserAlias
        {
            get { return GetAttributeStringValue(ATTR_ALIAS); }
        }

		internal string[] UserUndocumentedAliases
		{
			get
			{
				// The attribute is split on both ';' and ',' with no trimming, so "q; quick"
				// yields "q" and " quick". A null or empty attribute gives an empty array, so
				// callers can loop without a null check.
				string undocAliases = GetAttributeStringValue(ATTR_UNDOCUMENTED_ALIASES);
				if (string.IsNullOrEmpty(undocAliases))
				{
					return new string[] {};
				}
				return undocAliases.Split(new char[] {';', ','});
			}
		}

        internal string Description
        {
            get { return Text; }
        }

		internal bool IsDeprecated
		{
			// false is passed as the fallback for this flag.
			get { return GetAttributeBooleanValue(ATTR_DEPRECATED, false ); }
        }

        #endregion // Properties
    }

}
