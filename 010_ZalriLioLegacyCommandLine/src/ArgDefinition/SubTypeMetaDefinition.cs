/*
 * Reads one component of a compound argument from its XML element: its type, the name of a
 * referenced enumeration, the name shown in help syntax, whether it takes several values and the
 * character between them. Each property re-reads its attribute when it is accessed.
 */
using System;
using System.Xml;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
	internal sealed class SubTypeMetaDefinition : AbstractMetaDefinition
	{
		#region Members

		private const string ATTR_TYPE = "type";
		private const string ATTR_REF = "ref";
		private const string ATTR_DISPLAY = "display";

		private const string ATTR_VALUES = "values";
		private const string ATTR_DELIMITER = "delimiter";
		
		#endregion // Members
		
		#region Constructors
		
		internal SubTypeMetaDefinition(XmlElement subTypeSpec) :
		base(subTypeSpec)
		{
            // Nothing
        }

        #endregion // Constructors

        #region Properties

        public ArgType Type
        {
            get { return ArgumentMetaDefinition.GetType ( GetAttributeStringValue(ATTR_TYPE) ); }
        }

        public string Reference
        {
            get { return GetAttributeStringValue(ATTR_REF); }
        }

        public string DisplayName
        {
            get { return GetAttributeStringValue(ATTR_DISPLAY); }
        }

		public ValueMultiplicity Values
		{
			get { 
				// A null attribute becomes "" and the comparison ignores case, so "multi" or
				// "MULTI" give Multi. Anything else, including a missing attribute, gives Single,
				// and None is never returned.
				return (GetAttributeStringValue(ATTR_VALUES) ?? "").ToLower() == ValueMultiplicity.Multi.ToString().ToLower()
				       	? ValueMultiplicity.Multi
				       	: ValueMultiplicity.Single;
			}
		}

		public bool IsMultiValued
		{
			get { return ValueMultiplicity.Multi == Values; }
		}

		public char Delimiter
		{
			get
			{
				string delimiter = GetAttributeStringValue(ATTR_DELIMITER);
				// A null attribute falls back to a comma; otherwise only the first character
				// counts, so "ab" gives 'a'.
				return delimiter == null ? ',' : delimiter[0];
			}
		}

        #endregion // Properties
    }
}
