/*
 * Drives help output as a fixed sequence of abstract hooks that each output format fills in.
 * PrintProductTitleLine and PrintHelp first store the spec and writer in fields, which the Spec
 * and Writer properties expose to the hooks, so the hooks have valid state only while one of these
 * calls runs. PrintHelp emits the command, description, exit codes, options and footer. Deprecated
 * options and deprecated enumeration values are held back, shown after the others, and only in
 * verbose mode. Enumeration value tables come from PrintArgument and PrintEnumeration, again only
 * in verbose mode.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ZalriLio.Legacy.CommandLine.ArgDefinition;
using ZalriLio.Util;

namespace ZalriLio.Legacy.CommandLine.Help
{
    internal abstract class AbstractHelpPrinter : DisposableBase, IHelpPrinter
    {
        private CommandLineMetaDefinition m_Spec;
        private TextWriter m_Writer;

        #region IHelpPrinter implementation

        public virtual void PrintProductTitleLine(CommandLineMetaDefinition spec, TextWriter writer)
        {
            // Both entry points overwrite these fields on each call, so the hooks always see the
            // spec and writer of the latest call.
            m_Spec = spec;
            m_Writer = writer;

            PrintHeader();
            PrintProduct();
            PrintCopyright();
        }

        public virtual void PrintHelp(CommandLineMetaDefinition spec, TextWriter writer)
        {
            m_Spec = spec;
            m_Writer = writer;

            PrintCommand();

            PrintDescription();

            // The exit-code block appears only in verbose mode and only when at least one code is
            // defined, so the heading and footer hooks never frame an empty list.
            if (CommandLine.IsVerboseMode && Spec.DefinedExitCodes.Count > 0)
            {
                PrintExitCodesHeading();

                foreach (ExitCodeMetaDefinition code in Spec.DefinedExitCodes)
                {
                    PrintExitCode(code);
                }

                PrintExitCodesFooter();
            }

            PrintOptionsHeading();

            List<ArgumentMetaDefinition> deprecatedArgs = new List<ArgumentMetaDefinition>();

            // Unsupported arguments are skipped entirely; deprecated ones are collected so they
            // can follow the rest under their own heading.
            foreach (ArgumentMetaDefinition arg in Spec.OrderedArguments)
            {
                if (arg.IsSupported)
                {
                    if (arg.IsDeprecated)
                    {
                        deprecatedArgs.Add(arg);
                    }
                    else
                    {
                        PrintArgument(arg);
                    }
                }
            }
            
            // In normal mode the collected deprecated arguments are never printed.
            if ((CommandLine.IsVerboseMode) && (deprecatedArgs.Count > 0))
            {
                PrintDeprecatedHeader();

                foreach (ArgumentMetaDefinition arg in deprecatedArgs)
                {
                    PrintArgument ( arg );
                }
            }

            PrintFooter();
        }

        #endregion // IHelpPrinter implementation

        #region Private methods

        /// <summary>
        /// Prints one argument's syntax line and description, then, in verbose mode, the value
        /// tables of any enumeration it uses.
        /// </summary>
        private void PrintArgument(ArgumentMetaDefinition arg)
        {
            PrintArgumentBasicInformation(arg);

            PrintArgumentDescription(arg);
            
            if (CommandLine.IsVerboseMode)
            {
                switch (arg.Type)
                {
                case ArgType.Enum:
                    // A plain enumeration argument names its enumeration in Reference; null tells
                    // the header hook there is no component name to show.
                    PrintEnumeration(arg.Reference, null);
                    break;
                case ArgType.Compound:
                    {
                        CompoundTypeMetaDefinition compoundDef = arg.CompoundDefinition;
                        
                        // A compound argument gets one value table for each enumeration-typed
                        // component, labelled by passing that subtype; components of other types
                        // add nothing here.
                        for (int i = 0, count = compoundDef.Count; i < count; i++)
                        {
                            SubTypeMetaDefinition subType = compoundDef[i];

                            if (ArgType.Enum == subType.Type)
                            {
                                PrintEnumeration(subType.Reference, subType);
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Looks up the enumeration by name and prints its values in definition order,
        /// non-deprecated first. The header and footer hooks always bracket the values, so a format
        /// that opens a table in the header can close it in the footer.
        /// </summary>
        private void PrintEnumeration(string name, SubTypeMetaDefinition subType)
        {
            PrintEnumerationValuesHeader(subType);
            
            EnumMetaDefinition enumDef = Spec.GetEnumeration(name);
            
            List<EnumValMetaDefinition> deprecatedValues = new List<EnumValMetaDefinition>();
            
            foreach (EnumValMetaDefinition valDef in enumDef.OrderedValues)
            {
                if (valDef.IsDeprecated)
                {
                    deprecatedValues.Add(valDef);
                }
                else
                {
                    PrintEnumValueDefinition(valDef);
                }
            }

            // Deprecated values follow under their own header only in verbose mode; otherwise they
            // are left out.
            if (CommandLine.IsVerboseMode && deprecatedValues.Count > 0)
            {
                PrintDeprecatedEnumValHeader();

                foreach (EnumValMetaDefinition valDef in deprecatedValues)
                {
                    PrintEnumValueDefinition(valDef);
                }
            }

            PrintEnumerationFooter();
        }

        #endregion // Private methods

        #region Abstract methods

        protected abstract void PrintHeader();

        protected abstract void PrintProduct();
        protected abstract void PrintCopyright();

        protected abstract void PrintCommand();

        protected abstract void PrintDescription();

        protected abstract void PrintExitCodesHeading();
        protected abstract void PrintExitCode(ExitCodeMetaDefinition code);
        protected abstract void PrintExitCodesFooter();

        protected abstract void PrintOptionsHeading();
        protected abstract void PrintArgumentBasicInformation(ArgumentMetaDefinition arg);
        protected abstract void PrintArgumentDescription(ArgumentMetaDefinition arg);
        protected abstract void PrintDeprecatedHeader();

        protected abstract void PrintEnumerationValuesHeader(SubTypeMetaDefinition subType);
        protected abstract void PrintEnumValueDefinition(EnumValMetaDefinition valDef);
        protected abstract void PrintDeprecatedEnumValHeader();
        protected abstract void PrintEnumerationFooter();

        protected abstract void PrintFooter();

        #endregion // Abstract methods

        #region Properties

        /// <summary>
        /// Null until one of the two entry points has run.
        /// </summary>
        protected CommandLineMetaDefinition Spec
        {
            get { return m_Spec; }
        }

        protected TextWriter Writer
        {
            get { return m_Writer; }
        }

        #endregion // Properties
    }
}
