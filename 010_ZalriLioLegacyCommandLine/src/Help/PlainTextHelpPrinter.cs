/*
 * Renders command-line help as console text sized to ConsoleHelper.Columns. It fills the
 * AbstractHelpPrinter hooks with plain strings written straight to Writer. There is no page
 * wrapper, so the header and footer hooks write nothing. Headings are underlined with rows of '='
 * or '-' marks, longer text passes through StringUtils.FormatFixedWidth with a different third
 * argument at each level, and enumeration values are indented beneath the option that uses them.
 */
using System;

using ZalriLio.Legacy.CommandLine.ArgDefinition;
using System.Text;

namespace ZalriLio.Legacy.CommandLine.Help
{
    internal class PlainTextHelpPrinter : AbstractHelpPrinter
    {
        #region Abstract method implementations

        protected override void PrintHeader()
        {
        }

        protected override void PrintProduct()
        {
            // PadRight pads the newline itself with '=', so the rule is the column count minus the
            // newline's length; with 80 columns and "\r\n", a line of 78 '=' follows the product
            // name.
            Writer.Write(StringUtils.FormatFixedWidth(Spec.Product, ConsoleHelper.Columns, 0) + Environment.NewLine.PadRight(ConsoleHelper.Columns, '=') + Environment.NewLine);
        }

        protected override void PrintCopyright()
        {
            Writer.Write( StringUtils.FormatFixedWidth(Spec.Copyright, ConsoleHelper.Columns, 0) + Environment.NewLine + Environment.NewLine);
            if (Spec.AdditionalCopyright != string.Empty)
            {
                Writer.Write(StringUtils.FormatFixedWidth(Spec.AdditionalCopyright, ConsoleHelper.Columns, 0) + Environment.NewLine + Environment.NewLine);
            }
        }

        protected override void PrintCommand()
        {
            // Writes only the command name and a trailing dash; the description follows on the
            // next lines.
            Writer.Write(Spec.Command + " -" + Environment.NewLine);
        }

        protected override void PrintDescription()
        {
            Writer.Write(StringUtils.FormatFixedWidth(Spec.Description, ConsoleHelper.Columns, 4));
            Writer.Write(Environment.NewLine + Environment.NewLine);
        }

        protected override void PrintExitCodesHeading()
        {
            Writer.Write("Exit Codes" + Environment.NewLine + "==========" + Environment.NewLine);
        }

        protected override void PrintExitCode(ExitCodeMetaDefinition code)
        {
            // Uses the same layout as ExitCodeMetaDefinition.Description: code 3 gives "    3 - "
            // followed by the text, trimmed so it starts right after the dash.
            Writer.Write(code.Code.ToString().PadLeft(5, ' ') + " - " + StringUtils.FormatFixedWidth(code.Text, ConsoleHelper.Columns, 8).Trim() + Environment.NewLine);
        }

        protected override void PrintExitCodesFooter()
        {
            // A blank line separates the exit code list from the Options heading.
            Writer.Write(Environment.NewLine);
        }

        protected override void PrintOptionsHeading()
        {
            Writer.Write("Options" + Environment.NewLine + "=======" + Environment.NewLine);
        }

        protected override void PrintArgumentBasicInformation(ArgumentMetaDefinition arg)
        {
            StringBuilder argSyntax = new StringBuilder("/");
            argSyntax.Append(arg.Name);

            // Arguments that take no value end at their name, with no colon.
            if (arg.Values != ValueMultiplicity.None)
            {
                argSyntax.Append(":");
                if (arg.Type == ArgType.Compound)
                {
                    CompoundTypeMetaDefinition compoundDef = arg.CompoundDefinition;
                    
                    // Component placeholders are joined by the argument's delimiter, with none
                    // after the last.
                    for (int i = 0, count = compoundDef.Count; i < count; i++)
                    {
                        argSyntax.Append("<");
                        argSyntax.Append(compoundDef[i].DisplayName);
                        argSyntax.Append(">");
                        if (i < count - 1)
                        {
                            argSyntax.Append(arg.Delimiter);
                        }
                    }
                }
                else
                {
                    string valueName = arg.ValueName;
                    if (valueName == null)
                    {
                        valueName = arg.Name;
                    }
                    argSyntax.Append("<");
                    argSyntax.Append(valueName);
                    // A multi-valued placeholder expands to numbered examples, such as
                    // <file1>,<file2>,...,<fileN> when the delimiter is ','.
                    if (arg.Values == ValueMultiplicity.Multi)
                    {
                        argSyntax.Append("1>");
                        argSyntax.Append(arg.Delimiter);
                        argSyntax.Append("<");
                        argSyntax.Append(valueName);
                        argSyntax.Append("2>");
                        argSyntax.Append(arg.Delimiter);
                        argSyntax.Append("...");
                        argSyntax.Append(arg.Delimiter);
                        argSyntax.Append("<");
                        argSyntax.Append(valueName);
                        argSyntax.Append("N");
                    }
                    argSyntax.Append(">");
                }
            }

            if (arg.Alias != null)
            {
                argSyntax.Append(" (Alias: /" + arg.Alias + ")");
            }
            if (arg.IsRequired)
            {
                argSyntax.Append(" REQUIRED");
            }
            if (!arg.IsSupported)
            {
                argSyntax.Append(" UNSUPPORTED");
            }
            if (arg.HasDefault)
            {
                argSyntax.Append(" [Default: ");
                argSyntax.Append(arg.Default);
                argSyntax.Append("]");
            }

            argSyntax.Append(Environment.NewLine);
            Writer.Write(argSyntax.ToString());
        }

        protected override void PrintArgumentDescription(ArgumentMetaDefinition arg)
        {
            // In verbose mode the additional text is appended after two spaces and formatted as
            // one block with the short description; if that text is null, the concatenation adds
            // only the two spaces.
            Writer.Write(StringUtils.FormatFixedWidth(arg.GetChildElementText("shortDescription") + 
                (CommandLine.IsVerboseMode ? "  " + arg.GetChildElementText("additionalText") : ""), ConsoleHelper.Columns, 4));
            Writer.Write(Environment.NewLine);
        }

        protected override void PrintDeprecatedHeader()
        {
            Writer.Write(Environment.NewLine + "Deprecated options" + Environment.NewLine + "==================" + Environment.NewLine);
        }

        protected override void PrintEnumerationValuesHeader(SubTypeMetaDefinition subType)
        {
            // The header is indented four spaces. A compound component adds its display name,
            // giving "    <mode> Values -", while a plain enumeration argument gives "    Values
            // -".
            Writer.Write(Environment.NewLine + "    ");
            if (subType != null)
            {
                Writer.Write("<");
                Writer.Write(subType.DisplayName);
                Writer.Write("> ");
            }
            Writer.Write("Values -" + Environment.NewLine);
        }

        protected override void PrintEnumValueDefinition(EnumValMetaDefinition valDef)
        {
            // Each value starts on a new line indented eight spaces, shows its alias only when one
            // exists, and has its description formatted beneath it.
            Writer.Write(Environment.NewLine + "        " + valDef.UserValue);

            if (!string.IsNullOrEmpty(valDef.UserAlias))
            {
                Writer.Write(" (Alias: " + valDef.UserAlias + ")");
            }

            Writer.Write(" -" + Environment.NewLine);            
            Writer.Write(StringUtils.FormatFixedWidth(valDef.Description, ConsoleHelper.Columns, 12));
        }

        protected override void PrintDeprecatedEnumValHeader()
        {
            Writer.Write(Environment.NewLine + Environment.NewLine + "    Deprecated values - " + Environment.NewLine);
        }

        protected override void PrintEnumerationFooter()
        {
            // Two line breaks end the value list, leaving a gap before whatever follows.
            Writer.Write(Environment.NewLine + Environment.NewLine);
        }

        protected override void PrintFooter()
        {
        }

        #endregion
    }
}
