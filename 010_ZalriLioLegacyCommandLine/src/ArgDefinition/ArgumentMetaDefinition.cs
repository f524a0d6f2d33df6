/*
 * Describes one command-line argument by reading attributes of its XML spec element on every
 * property access. Only the parent, the spec name and the compound subtypes are held in fields.
 * Type drives most members: it decides how Default, Min and Max are parsed and which checks apply.
 * CheckAllowsValuesComplain and CheckRangeComplain validate the spec itself and throw
 * CommandLineMetaDefinitionException. CheckInRangeComplain validates a user-supplied value by
 * passing it through ConvertNumericValue and IsInRange. Each failure sets ExitCode.Value before
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
    internal sealed class ArgumentMetaDefinition : AbstractMetaDefinition
    {
        /// <summary>
        /// Keyword-to-type table filled by the static constructor. It uses the default
        /// case-sensitive comparer, so only lower-case keywords are recognised.
        /// </summary>
        private static readonly IDictionary<string, ArgType> TYPEMAP;

        /// <summary>
        /// Falls back to String for a null, empty or unknown keyword rather than failing. For
        /// example, "int" gives Integer, but "Int" or "integer" gives String, so a misspelt type
        /// silently becomes a string argument.
        /// </summary>
        internal static ArgType GetType(string representation)
        {
            if (string.IsNullOrEmpty(representation))
            {
                return ArgType.String;
            }

            ArgType type;
            return TYPEMAP.TryGetValue(representation, out type) ? type : ArgType.String;
        }

        #region Attribute Names
        /// <summary>
        /// XML attribute names are matched case-sensitively, so valueDisplayName must keep its
        /// mixed case in the spec.
        /// </summary>
        private const string ATTR_ALIAS = "alias";
        private const string ATTR_UNDOCUMENTED_ALIASES = "undocumentedaliases";
        private const string ATTR_DEFAULT = "default";
        private const string ATTR_DELIMITER = "delimiter";
        private const string ATTR_EXCLUDES = "excludes";
        private const string ATTR_DEPENDS = "depends";
        private const string ATTR_MAX = "max";
        private const string ATTR_MIN = "min";
        private const string ATTR_NAME = "name";
        private const string ATTR_OCCURRENCES = "occurrences";
        private const string ATTR_OVERRIDE = "override";
        private const string ATTR_REF = "ref";
        private const string ATTR_REQUIRED = "required";
        private const string ATTR_SUPPORTED = "supported";
        private const string ATTR_TYPE = "type";
        private const string ATTR_VALUENAME = "valueDisplayName";
        private const string ATTR_VALUES = "values";
        private const string ATTR_DEPRECATED = "deprecated";
        #endregion

        #region Element Names
        internal const string ELEMENT_SHORTDESCRIPTION = "shortDescription";
        internal const string ELEMENT_ADDITIONALTEXT = "additionalText";
        #endregion

        private const string ELEMENT_COMPOUNDDEFINITION = "compoundDefinition";

        /// <summary>
        /// Used only by Enumeration, to look up the enum definition named by Reference.
        /// </summary>
        private readonly CommandLineMetaDefinition m_Parent;
        private readonly string m_CommandLineSpecName;

        /// <summary>
        /// Set only when Type is Compound and null for every other type; CompoundDefinition returns
        /// it as is.
        /// </summary>
        private readonly CompoundTypeMetaDefinition m_CompoundDef;

        /// <summary>
        /// Holds a mapping of type keywords to <see cref="ArgType"/> enum values.
        /// </summary>
        static ArgumentMetaDefinition()
        {
            TYPEMAP = new Dictionary<string, ArgType>();
            TYPEMAP["string"] = ArgType.String;
            TYPEMAP["file"] = ArgType.File;
            TYPEMAP["directory"] = ArgType.Directory;
            TYPEMAP["int"] = ArgType.Integer;
            TYPEMAP["long"] = ArgType.Long;
            TYPEMAP["float"] = ArgType.Float;
            TYPEMAP["double"] = ArgType.Double;
            TYPEMAP["enum"] = ArgType.Enum;
            TYPEMAP["compound"] = ArgType.Compound;
        }

        internal ArgumentMetaDefinition(CommandLineMetaDefinition parent, string cmdLineSpecName, XmlElement argSpec) : base(argSpec)
        {
            m_Parent = parent;
            m_CommandLineSpecName = cmdLineSpecName;
            // Type is read from argSpec here, so the base constructor must already have stored the
            // element. A compound argument needs a compoundDefinition child element with at least
            // two subType children, or the CompoundTypeMetaDefinition constructor throws.
            if (Type == ArgType.Compound)
            {
                m_CompoundDef = new CompoundTypeMetaDefinition(Definition[ELEMENT_COMPOUNDDEFINITION]);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this argument has an alias.
        /// </summary>
        public bool HasAlias
        {
            get
            {
                // Alias trims its value, so an alias attribute that is missing or only whitespace
                // counts as no alias.
                return !string.IsNullOrEmpty(Alias);
            }
        }

        /// <summary>
        /// Gets a value containing the alias.
        /// This will return an empty string if no alias is defined.
        /// To check whether an alias has been defined, check if the string is non-empty.
        /// </summary>
        public string Alias
        {
            get
            {
                // Returns null when the attribute is missing and an empty string when it is blank.
                return GetAttributeStringValue(ATTR_ALIAS);
            }
        }

        /// <summary>
        /// Gets an array of strings with undocumented alias names
        /// </summary>
        public string[] UndocumentedAliases
        {
            get
            {
                string aliases = GetAttributeStringValue(ATTR_UNDOCUMENTED_ALIASES);
                if (string.IsNullOrEmpty(aliases))
                {
                    return new string[0];
                }
                // Both ';' and ',' separate names, and the pieces are neither trimmed nor
                // filtered. For example, "a; b,," yields "a", " b", "" and "".
                return aliases.Split(new char[] { ';', ',' });
            }
        }

        internal string CommandLineSpecName
        {
            get { return m_CommandLineSpecName; }
        }

        /// <summary>
        /// Gets a value indicating whether this argument has a default value.
        /// </summary>
        public bool HasDefault
        {
            get
            {
                // Uses the same trimmed test as HasAlias, so default="  " counts as no default.
                return !string.IsNullOrEmpty(DefaultRaw);
            }
        }

        private string DefaultRaw
        {
            get
            {
                return GetAttributeStringValue(ATTR_DEFAULT);
            }
        }

        /// <summary>
        /// Gets an object containing the default value.
        /// The default value may also be retrieved as a string directly, contained in an XML 'default' attribute:
        /// <code>
        /// ... default="7" ...
        /// </code>
        /// You can check whether a default value has been specified by checking if the string returned from
        /// <see cref="GetAttributeStringValue"/> is non-empty.
        /// </summary>
        public object Default
        {
            get
            {
                // Parses the raw text on each call according to Type; default="7" on an int
                // argument yields a boxed 7. Numeric parsing uses the current culture and throws
                // FormatException or OverflowException on bad text, which
                // CheckDefaultInRangeComplain turns into definition errors. String, File,
                // Directory and Enum return the text unchanged, and Compound falls through to
                // null.
                string legitimateDefault = DefaultRaw;
                if (string.IsNullOrEmpty(legitimateDefault))
                {
                    return null;
                }
                switch (Type)
                {
                    case ArgType.String:
                        return legitimateDefault;
                    case ArgType.File:
                        return legitimateDefault;
                    case ArgType.Directory:
                        return legitimateDefault;
                    case ArgType.Integer:
                        return int.Parse(legitimateDefault);
                    case ArgType.Long:
                        return long.Parse(legitimateDefault);
                    case ArgType.Float:
                        return Single.Parse(legitimateDefault);
                    case ArgType.Double:
                        return double.Parse(legitimateDefault);
                    case ArgType.Enum:
                        return legitimateDefault;
                }
                return null;
            }
        }


        /// <summary>
        /// Gets the delimiter used to deliniate values for arguments that can have multiple values.
        /// </summary>
        public char Delimiter
        {
            get
            {
                string del = GetAttributeStringValue(ATTR_DELIMITER);
                // A missing attribute gives ','. Otherwise only the first character of the trimmed
                // value is used, so delimiter=" ;x" gives ';'.
                return (del == null) ? ',' : del[0];
            }
        }

        #region Arg relations

        /// <summary>
        /// Shared by Excludes and Depends. It splits on ',' only and keeps surrounding spaces, so
        /// "a, b" yields "a" and " b", and " b" will not match a name "b".
        /// </summary>
        private string[] GetAttributeValueArray(string attrName)
        {
            string list = GetAttributeStringValue(attrName);
            if (string.IsNullOrEmpty(list))
            {
                return new string[0];
            }
            return list.Split(new char[] { ',' });
        }

        /// <summary>
        /// Gets the list of exclusions.
        /// </summary>
        public string[] Excludes
        {
            get
            {
                return GetAttributeValueArray(ATTR_EXCLUDES);
            }
        }

        /// <summary>
        /// Gets the list of dependencies.
        /// </summary>
        public string[] Depends
        {
            get
            {
                return GetAttributeValueArray(ATTR_DEPENDS);
            }
        }

        /// <summary>
        /// Evaluates whether this argument excludes another argument.
        /// </summary>
        /// <param name="argName">The name of the argument.</param>
        public bool IsExcluded(string argName)
        {
            string[] excludes = Excludes;
            // Matching is exact and case-sensitive on Name, and an entry "*" excludes every
            // argument, this one included. For excludes="quiet,verbose", IsExcluded("verbose") is
            // true and IsExcluded("Verbose") is false.
            return excludes != null && (Array.IndexOf(excludes, argName) >= 0 || Array.IndexOf(excludes, "*") >= 0);
        }

        /// <summary>
        /// Evaluates whether this argument excludes another argument.
        /// </summary>
        /// <param name="arg">The other argument.</param>
        public bool IsExcluded(ArgumentMetaDefinition arg)
        {
            // arg must not be null; only its Name is compared.
            return IsExcluded(arg.Name);
        }

        /// <summary>
        /// Evaluates whether this argument depends on another argument.
        /// </summary>
        /// <param name="argName">The name of the argument.</param>
        public bool IsDependency(string argName)
        {
            string[] depends = Depends;
            // Follows the same rules as IsExcluded: names must match exactly and case-sensitively,
            // and "*" makes every argument a dependency.
            return depends != null && (Array.IndexOf(depends, argName) >= 0 || Array.IndexOf(depends, "*") >= 0);
        }

        /// <summary>
        /// Evaluates whether this argument depends on another argument.
        /// </summary>
        /// <param name="arg">The other argument.</param>
        public bool IsDependency(ArgumentMetaDefinition arg)
        {
            return IsDependency(arg.Name);
        }

        #endregion

        #region Properities
        /// <summary>
        /// Gets the name of the argument.
        /// </summary>
        public string Name
        {
            get
            {
                return GetAttributeStringValue(ATTR_NAME);
            }
        }

        /// <summary>
        /// Gets the occurrence (i.e. multiplicity) for the argument.
        /// </summary>
        public ArgOccurs Occurrences
        {
            get
            {
                // Only the exact text "multi" gives Multi. A missing, blank or differently cased
                // value such as "Multi" gives Single.
                switch (GetAttributeStringValue(ATTR_OCCURRENCES))
                {
                    case "single":
                        return ArgOccurs.Single;
                    case "multi":
                        return ArgOccurs.Multi;
                    default:
                        return ArgOccurs.Single;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether arguments in the associated <see cref="ICommandLineArguments"/> of this argument will be overridden.
        /// </summary>
        internal bool IsOverride
        {
            get
            {
                // Uses bool.Parse, so "true" and "True" both enable it, and any unparseable text
                // falls back to false.
                return GetAttributeBooleanValue(ATTR_OVERRIDE, false);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the argument is required.
        /// </summary>
        public bool IsRequired
        {
            get
            {
                // Unlike IsDeprecated and IsOverride, this compares the exact string, so
                // required="True" leaves the argument optional.
                string required = GetAttributeStringValue(ATTR_REQUIRED);
                return required == "true";
            }
        }

        /// <summary>
        /// Get a value indcating whether the argument is supported.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                // The argument is supported unless the value is exactly "false"; a missing, blank
                // or "False" value all count as supported.
                string supported = GetAttributeStringValue(ATTR_SUPPORTED);
                return supported != "false";
            }
        }

        /// <summary>
        /// Gets a value indicating whether the argument is deprecated.
        /// </summary>
        public bool IsDeprecated
        {
            get
            {
                return GetAttributeBooleanValue(ATTR_DEPRECATED, false);
            }
        }

        /// <summary>
        /// Gets the type of argument.
        /// </summary>
        public ArgType Type
        {
            get
            {
                // Re-parsed on every access; a missing attribute gives String through GetType.
                return GetType(GetAttributeStringValue(ATTR_TYPE));
            }
        }
        #endregion

        #region Range
        /// <summary>
        /// Gets a value indicating whether this is a numeric argument.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                // Only these four types have ranges. Min, Max, ConvertNumericValue and IsInRange
                // each reject any other type.
                switch (Type)
                {
                    case ArgType.Integer: return true;
                    case ArgType.Long: return true;
                    case ArgType.Float: return true;
                    case ArgType.Double: return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the minumum value for a numeric argument.
        /// </summary>
        public ValueType Min
        {
            get
            {
                // A missing min attribute falls back to the type's smallest value, so an unbounded
                // int argument gets int.MinValue. The result is boxed as the argument's own
                // numeric type, so callers must unbox it with that exact type, as the switch
                // statements below do; unboxing a boxed int as double throws InvalidCastException.
                // Unparseable text throws FormatException or OverflowException to the caller.
                string minRaw = GetAttributeStringValue(ATTR_MIN);

                switch (Type)
                {
                    case ArgType.Double:
                        return minRaw == null ? double.MinValue : double.Parse(minRaw);
                    case ArgType.Float:
                        return minRaw == null ? float.MinValue : float.Parse(minRaw);
                    case ArgType.Integer:
                        return minRaw == null ? int.MinValue : int.Parse(minRaw);
                    case ArgType.Long:
                        return minRaw == null ? long.MinValue : long.Parse(minRaw);
                }

                // Reached for any non-numeric type, including String when no type attribute is
                // given.
                ExitCode.Value = ExitCodes.Software;
                throw new InvalidOperationException(String.Format(ArgDefinitionStrings.ERR_ILLEGALTYPE, Type, Name));
            }
        }

        /// <summary>
        /// Raw text used in the error messages of CheckRangeComplain.
        /// </summary>
        private string MinRaw
        {
            get
            {
                return GetAttributeStringValue(ATTR_MIN);
            }
        }

        /// <summary>
        /// Gets the maximum value for a numeric argument.
        /// </summary>
        public ValueType Max
        {
            get
            {
                // Mirrors Min: a missing max falls back to the type's largest value, such as
                // long.MaxValue for a long argument.
                string maxRaw = GetAttributeStringValue(ATTR_MAX);

                switch (Type)
                {
                    case ArgType.Double:
                        return maxRaw == null ? double.MaxValue : double.Parse(maxRaw);
                    case ArgType.Float:
                        return maxRaw == null ? float.MaxValue : float.Parse(maxRaw);
                    case ArgType.Integer:
                        return maxRaw == null ? int.MaxValue : int.Parse(maxRaw);
                    case ArgType.Long:
                        return maxRaw == null ? long.MaxValue : long.Parse(maxRaw);
                }

                ExitCode.Value = ExitCodes.Software;
                throw new InvalidOperationException(String.Format(ArgDefinitionStrings.ERR_ILLEGALTYPE, Type, Name));
            }
        }

        private string MaxRaw
        {
            get
            {
                ExitCode.Value = ExitCodes.Software;
                return GetAttributeStringValue(ATTR_MAX);
            }
        }

        /// <summary>
        /// Runs as the last step of CheckRangeComplain, after Min and Max are known to parse and be
        /// ordered. Take an int argument with min="1" and max="10": default="12" fails the range
        /// test, default="abc" reports a format error, and default="3000000000" reports an
        /// overflow, each with exit code ZalriLio_InvalidDefault.
        /// </summary>
        private void CheckDefaultInRangeComplain()
        {
            // If it's not numeric, then it can't contain a default value.
            if (!IsNumeric || !HasDefault)
            {
                return;
            }

            ValueType defValue = null;
            try
            {
                if (HasDefault)
                {
                    // The cast to ValueType succeeds because Default returns a boxed number for
                    // every numeric Type.
                    defValue = (ValueType)Default;
                }
                else // Set a default value to compare against, mimics behaviour of default.
                {
                    switch (Type)
                    {
                        case ArgType.Double:
                            defValue = (double)0;
                            break;
                        case ArgType.Float:
                            defValue = (float)0;
                            break;
                        case ArgType.Integer:
                            defValue = 0;
                            break;
                        case ArgType.Long:
                            defValue = (long)0;
                            break;
                    }
                }
            }
            catch (FormatException cause)
            {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidDefault;
                throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_DEFAULTFORMAT, Name, Type, DefaultRaw), cause);
            }
            catch (OverflowException cause)
            {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidDefault;
                throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_DEFAULTOVERFLOW, Name, Type, DefaultRaw), cause);
            }

            // Unboxes with the exact type that Default, Min and Max produce. Min and Max are
            // parsed again here because nothing holds them.
            switch (Type)
            {
                case ArgType.Double:
                    if ((double)defValue < (double)Min || (double)defValue > (double)Max)
                    {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidDefault;
                        throw new CommandLineMetaDefinitionException(
                            String.Format(ArgDefinitionStrings.ERR_DEFAULTNOTINRANGE, Name, defValue));
                    }
                    break;
                case ArgType.Float:
                    if ((float)defValue < (float)Min || (float)defValue > (float)Max)
                    {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidDefault;
                        throw new CommandLineMetaDefinitionException(
                            String.Format(ArgDefinitionStrings.ERR_DEFAULTNOTINRANGE, Name, defValue));
                    }
                    break;
                case ArgType.Integer:
                    if ((int)defValue < (int)Min || (int)defValue > (int)Max)
                    {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidDefault;
                        throw new CommandLineMetaDefinitionException(
                            String.Format(ArgDefinitionStrings.ERR_DEFAULTNOTINRANGE, Name, defValue));
                    }
                    break;
                case ArgType.Long:
                    if ((long)defValue < (long)Min || (long)defValue > (long)Max)
                    {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidDefault;
                        throw new CommandLineMetaDefinitionException(
                            String.Format(ArgDefinitionStrings.ERR_DEFAULTNOTINRANGE, Name, defValue));
                    }
                    break;
                default:
                    ExitCode.Value = ExitCodes.Software;
                    throw new SystemException();
            }
        }

        /// <summary>
        /// Validates the numeric range in the spec in three steps: both bounds must parse for the
        /// argument's type, min must not exceed max, and then the default is checked against them.
        /// Equal bounds are allowed, and a missing bound takes the type's extreme, so max="5" alone
        /// on an int argument gives the range int.MinValue..5. Failures throw
        /// CommandLineMetaDefinitionException with exit code ZalriLio_InvalidRange, or
        /// ZalriLio_InvalidDefault for the default.
        /// </summary>
        internal void CheckRangeComplain()
        {
            // If we're not numeric, then we don't shouldn't have a range check.
            // This is sanity checked in CheckAllowsValuesComplain
            if (!IsNumeric)
            {
                return;
            }

            // Min/Max need to be accessed via temporary variables to allow range checking.
            var min = default(ValueType);
            var max = default(ValueType);

            // Try to retrieve the Min value.
            try
            {
                min = Min;
            }
            catch (FormatException cause)
            {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidRange;
                // The format and overflow messages receive Type and the raw text in different
                // orders. Keep each in step with the placeholders of its resource string.
                throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MINFORMAT, Name, Type, MinRaw), cause);
            }
            catch (OverflowException cause)
            {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidRange;
                throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MINOVERFLOW, Name, MinRaw, Type), cause);
            }

            // Try to retrieve the Max value.
            try
            {
                max = Max;
            }
            catch (FormatException cause)
            {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidRange;
                throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MAXFORMAT, Name, Type, MaxRaw), cause);
            }
            catch (OverflowException cause)
            {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidRange;
                throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_MAXOVERFLOW, Name, MaxRaw, Type), cause);
            }

            switch (Type)
            {
                case ArgType.Double:
                    // For min="5" and max="2" this tests 5 > 2, so the spec is rejected.
                    if ((double)min > (double)max)
                    {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidRange;
                        throw new CommandLineMetaDefinitionException(String.Format(ArgDefinitionStrings.ERR_MINGREATERTHANMAX, Name));
                    }
                    break;
                case ArgType.Float:
                    if ((float)min > (float)max)
                    {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidRange;
                        throw new CommandLineMetaDefinitionException(String.Format(ArgDefinitionStrings.ERR_MINGREATERTHANMAX, Name));
                    }
                    break;
                case ArgType.Integer:
                    if ((int)min > (int)max)
                    {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidRange;
                        throw new CommandLineMetaDefinitionException(String.Format(ArgDefinitionStrings.ERR_MINGREATERTHANMAX, Name));
                    }
                    break;
                case ArgType.Long:
                    if ((long)min > (long)max)
                    {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidRange;
                        throw new CommandLineMetaDefinitionException(String.Format(ArgDefinitionStrings.ERR_MINGREATERTHANMAX, Name));
                    }
                    break;
                default:
                    ExitCode.Value = ExitCodes.Software;
                    throw new SystemException();
            }

            CheckDefaultInRangeComplain();
        }

        /// <summary>
        /// Converts a value to a numeric value.
        /// </summary>
        public ValueType ConvertNumericValue(object raw)
        {
            if (!IsNumeric)
            {
                ExitCode.Value = ExitCodes.Software;
                throw new InvalidOperationException(String.Format(ArgDefinitionStrings.ERR_ILLEGALTYPE, Type, Name));
            }

            string rawStr = raw.ToString();

            switch (Type)
            {
                case ArgType.Double:
                    return double.Parse(rawStr);
                case ArgType.Float:
                    return float.Parse(rawStr);
                case ArgType.Integer:
                    return int.Parse(rawStr);
                case ArgType.Long:
                    return long.Parse(rawStr);
            }
            ExitCode.Value = ExitCodes.Software;
            throw new SystemException();
        }

        /// <summary>
        /// Determines whether a value is in the range defined for the argument.
        /// </summary>
        public bool IsInRange(ValueType check)
        {
            if (!IsNumeric)
            {
                ExitCode.Value = ExitCodes.Software;
                throw new InvalidOperationException(String.Format(ArgDefinitionStrings.ERR_ILLEGALTYPE, Type, Name));
            }

            switch (Type)
            {
                case ArgType.Double:
                    return (((double)Min <= (double)check) && ((double)check <= (double)Max));
                case ArgType.Float:
                    return (((float)Min <= (float)check) && ((float)check <= (float)Max));
                case ArgType.Integer:
                    return ((int)Min <= (int)check) && (((int)check <= (int)Max));
                case ArgType.Long:
                    return ((long)Min <= (long)check) && (((long)check <= (long)Max));
            }

            ExitCode.Value = ExitCodes.Software;
            throw new SystemException();
        }

        /// <summary>
        /// Determines whether a value is in the range defined for the argument.
        /// </summary>
        public void CheckInRangeComplain(ValueType check)
        {
            // An out-of-range value throws CommandLineException with ZalriLio_ValueOutOfRange, not
            // a definition exception.
            if (!IsInRange(check))
            {
                ExitCode.Value = ExitCodes.ZalriLio_ValueOutOfRange;
                throw new CommandLineException(
                    string.Format(ArgDefinitionStrings.ERR_VALUENOTINRANGE, Name, check, Min, Max));
            }
        }

        /// <summary>
        /// Determines whether a value is in the range defined for the argument.
        /// </summary>
        public void CheckInRangeComplain(object raw)
        {
            // Only parse failures are translated here. For an int argument with range 1..10, "x"
            // gives ZalriLio_InvalidValue and "99999999999" gives ZalriLio_ValueOverflow. "11"
            // reaches the range check, and its CommandLineException passes through unchanged, as
            // does the InvalidOperationException for a non-numeric argument.
            try
            {
                CheckInRangeComplain(ConvertNumericValue(raw));
            }
            catch (FormatException ex)
            {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
                throw new CommandLineException(string.Format(ArgDefinitionStrings.ERR_VALUENOTINRANGE, Name, raw, Min, Max), ex);
            }
            catch (OverflowException ex)
            {
                ExitCode.Value = ExitCodes.ZalriLio_ValueOverflow;
                throw new CommandLineException(string.Format(ArgDefinitionStrings.ERR_VALUEOVERFLOW, Name, raw, Min, Max), ex);
            }
        }
        #endregion Range

        /// <summary>
        /// Checks whether the default value when the there is no value is specified.
        /// </summary>
        public void CheckAllowsValuesComplain()
        {
            // Values is None when the attribute is missing, so an argument without values may not
            // declare a non-string type, a range or a default. A missing type attribute reads as
            // String and passes. The range test checks only whether the attributes are present, so
            // even min="" is rejected.
            if (Values == ValueMultiplicity.None)
            {
                if (Type != ArgType.String)
                {
                    ExitCode.Value = ExitCodes.ZalriLio_DoesNotAcceptValue;
                    throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_CANNOTSPECIFYTYPE, Name));
                }
                if (HasAttribute(ATTR_MAX) || HasAttribute(ATTR_MIN))
                {
                    ExitCode.Value = ExitCodes.ZalriLio_DoesNotAcceptValue;
                    throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_CANNOTSPECIFYRANGE, Name));
                }
                if (HasDefault)
                {
                    ExitCode.Value = ExitCodes.ZalriLio_DoesNotAcceptValue;
                    throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_CANNOTSPECIFYDEFAULT, Name));
                }
            }
            else if (!IsNumeric)
            {
                // Arguments that take values but are not numeric may not declare min or max. For
                // example, values="single" type="file" min="1" fails with ZalriLio_InvalidType.
                if (HasAttribute(ATTR_MAX) || HasAttribute(ATTR_MIN))
                {
                    ExitCode.Value = ExitCodes.ZalriLio_InvalidType;
                    throw new CommandLineMetaDefinitionException(string.Format(ArgDefinitionStrings.ERR_NONNUMERICRANGE, Name));
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="CompoundTypeMetaDefinition"/> for this argument.
        /// </summary>
        public CompoundTypeMetaDefinition CompoundDefinition
        {
            get { return m_CompoundDef; }
        }

        /// <summary>
        /// Gets the name used to represent the value for the argument in help output.
        /// </summary>
        public string ValueName
        {
            get
            {
                string valueName = GetAttributeStringValue(ATTR_VALUENAME);
                // A blank or missing valueDisplayName falls back to Name.
                return string.IsNullOrEmpty(valueName) ? Name : valueName;
            }
        }

        /// <summary>
        /// Gets the reference name from XML attributes.
        /// </summary>
        public string Reference
        {
            get
            {
                string reference = GetAttributeStringValue(ATTR_REF);
                // A blank reference is turned into null, so callers see a single 'no reference'
                // value.
                return string.IsNullOrEmpty(reference) ? null : reference;
            }
        }

        /// <summary>
        /// Gets the multiplicity for argument values.
        /// </summary>
        public ValueMultiplicity Values
        {
            get
            {
                // Matching is exact. A missing, blank or unknown value such as "Single" gives
                // None, and the argument then takes no value.
                switch (GetAttributeStringValue(ATTR_VALUES))
                {
                    case "none":
                        return ValueMultiplicity.None;
                    case "single":
                        return ValueMultiplicity.Single;
                    case "multi":
                        return ValueMultiplicity.Multi;
                }
                return ValueMultiplicity.None;
            }
        }

        /// <summary>
        /// Gets the <see cref="EnumMetaDefinition"/> for the enumeration argument.
        /// </summary>
        public EnumMetaDefinition Enumeration
        {
            get
            {
                // Looks the enum up through the parent on every access, passing Reference, which
                // is null when the ref attribute is blank or missing.
                return m_Parent.GetEnumeration(Reference);
            }
        }

        // *************************
        // *** ANCILLARY METHODS ***
        // *************************

        #region Ancillary Methods
        private string GetSwitchString(string[] switches)
        {
            // Joins names as switches: {"a","b"} gives "/a, /b." and an empty array gives ".".
            var sb = new StringBuilder();
            foreach (string current in switches)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append("/");
                sb.Append(current);
            }
            sb.Append(".");
            return sb.ToString();
        }

        #endregion
    }

    #region Exceptions

    /// <summary>
    /// Thrown by the definition checks in this file and by CompoundTypeMetaDefinition. The
    /// protected constructor restores serialized state through the base class.
    /// </summary>
    [Serializable]
    class CommandLineMetaDefinitionException : CommandLineException
    {
        public CommandLineMetaDefinitionException(string message) : base(message)
        {}

        public CommandLineMetaDefinitionException(string message, Exception innerException) : base(message, innerException)
        {}

        protected CommandLineMetaDefinitionException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

    }

    #endregion
}
