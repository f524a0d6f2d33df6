/*
 * Renders command-line help as an HTML 4.01 page through an HtmlTextWriter. PrintHelp wraps the
 * caller's writer and keeps the wrapper in a field that every helper writes to. It then runs the
 * base title-line sequence and the base help sequence on it, so the page opens with the header
 * tags and ends with the footer that closes BODY and HTML. Paired Begin/End helpers emit tags
 * carrying a CSS class, and Escape encodes spec text. The wrapper is disposed with the printer.
 */
using System;
using System.IO;
using System.Web.UI;
using System.ComponentModel;

using ZalriLio.Legacy.CommandLine.ArgDefinition;

namespace ZalriLio.Legacy.CommandLine.Help
{
    internal class HtmlHelpPrinter : AbstractHelpPrinter
    {
        #region Members

        /// <summary>
        /// Default CSS class for paragraphs, headings, tables, rows and inline tags, so one style
        /// sheet can target all help output.
        /// </summary>
        private const string CLASS_RG = "ZalriLioCmdLine";

        private string m_Copyright = null;
        private HtmlTextWriter m_HtmlWriter = null;

        #endregion // Members

        #region IHelpPrinter implementation

        /// <summary>
        /// Left empty so a separate title-line call writes nothing; the title is written from
        /// PrintHelp instead, inside the page it begins.
        /// </summary>
        public override void PrintProductTitleLine(CommandLineMetaDefinition spec, TextWriter writer)
        {
        }

        public override void PrintHelp(CommandLineMetaDefinition spec, TextWriter writer)
        {
            // The wrapper must exist before any hook runs, since every hook writes through
            // m_HtmlWriter.
            m_HtmlWriter = new HtmlTextWriter(writer);

            base.PrintProductTitleLine(spec, m_HtmlWriter);
            base.PrintHelp(spec, m_HtmlWriter);
        }

        #endregion // IHelpPrinter implementation

        #region Private methods

        private string Copyright
        {
            get
            {
                // Converted once only, so a later call with another spec still returns the first
                // spec's text.
                if (m_Copyright == null)
                {
                    m_Copyright = Spec.Copyright;

                    // Convert the copyright and registered symbols
                    // into HTML entities.
                    m_Copyright = m_Copyright.Replace("¸", "&copy;");
                    m_Copyright = m_Copyright.Replace("©", "&copy;");
                    m_Copyright = m_Copyright.Replace("®", "&reg;");
                }

                return m_Copyright;
            }
        }

        protected override void PrintHeader()
        {
            m_HtmlWriter.Write(@"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01//EN"" ""http://www.w3.org/TR/html4/strict.dtd"">");
            m_HtmlWriter.WriteFullBeginTag("HTML");
            m_HtmlWriter.WriteFullBeginTag("HEAD");
            m_HtmlWriter.WriteFullBeginTag("TITLE");
            m_HtmlWriter.Write(Spec.Product + " Help");
            m_HtmlWriter.WriteEndTag("TITLE");
            m_HtmlWriter.WriteEndTag("HEAD");
            m_HtmlWriter.WriteFullBeginTag("BODY");
        }

        /// <summary>
        /// WriteAttribute adds ' CLASS="name"' to a tag that WriteBeginTag has left open.
        /// </summary>
        private void WriteClass(string className)
        {
            m_HtmlWriter.WriteAttribute("CLASS", className);
        }

        private void WriteClass()
        {
            WriteClass(CLASS_RG);
        }

        private void BeginPara()
        {
            // WriteBeginTag writes "<P" without closing it, so the class attribute can follow
            // before TagRightChar closes the tag, giving <P CLASS="ZalriLioCmdLine">.
            m_HtmlWriter.WriteBeginTag("P");
            WriteClass();
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        private void EndPara()
        {
            m_HtmlWriter.WriteEndTag("P");
            m_HtmlWriter.WriteLine();
        }

        private void BeginHeading ( int level )
        {
            m_HtmlWriter.WriteBeginTag("H" + level);
            WriteClass();            
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        private void EndHeading(int level)
        {
            m_HtmlWriter.WriteEndTag("H" + level);
            m_HtmlWriter.WriteLine();
        }

        private void BeginTable()
        {
            m_HtmlWriter.WriteBeginTag("TABLE");
            WriteClass();
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        private void EndTable()
        {
            m_HtmlWriter.WriteEndTag("TABLE");
            m_HtmlWriter.WriteLine();
        }

        private void BeginTH(string className)
        {
            m_HtmlWriter.WriteBeginTag("TH");
            WriteClass(className);
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        private void EndTH()
        {
            m_HtmlWriter.WriteEndTag("TH");
            m_HtmlWriter.WriteLine();
        }

        private void BeginTR()
        {
            m_HtmlWriter.WriteBeginTag("TR");
            WriteClass();
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        private void EndTR()
        {
            m_HtmlWriter.WriteEndTag("TR");
            m_HtmlWriter.WriteLine();
        }

        private void BeginTD(string className)
        {
            m_HtmlWriter.WriteBeginTag("TD");
            WriteClass(className);
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        /// <summary>
        /// Unlike the block-level End helpers, the inline ones such as this add no line break, so
        /// cell and emphasis content stays on one line with its neighbours.
        /// </summary>
        private void EndTD()
        {
            m_HtmlWriter.WriteEndTag("TD");
        }

        private void BeginStrong()
        {
            m_HtmlWriter.WriteBeginTag("STRONG");
            WriteClass();
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        private void EndStrong()
        {
            m_HtmlWriter.WriteEndTag("STRONG");
        }

        private void BeginEm()
        {
            m_HtmlWriter.WriteBeginTag("EM");
            WriteClass();
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        private void EndEm()
        {
            m_HtmlWriter.WriteEndTag("EM");
        }

        private void BeginCode()
        {
            m_HtmlWriter.WriteBeginTag("CODE");
            WriteClass();
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
        }

        private void EndCode()
        {
            m_HtmlWriter.WriteEndTag("CODE");
        }

        private void HR()
        {
            m_HtmlWriter.WriteBeginTag("HR");
            WriteClass() ;
            m_HtmlWriter.Write( HtmlTextWriter.TagRightChar );
            m_HtmlWriter.WriteLine();
        }

        /// <summary>
        /// WriteFullBeginTag writes a complete &lt;BR&gt; tag, and no closing tag follows.
        /// </summary>
        private void BR()
        {
            m_HtmlWriter.WriteFullBeginTag("BR");
            m_HtmlWriter.WriteLine();
        }

        private string Escape(string value)
        {
            // Ampersands are replaced first, because replacing them after '<' would turn the new
            // "&lt;" into "&amp;lt;". For example, "a<b & c" becomes "a&lt;b &amp; c".
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        #endregion // Private methods

        #region Abstract method implementations

        protected override void PrintProduct()
        {
            BeginHeading(1);
            m_HtmlWriter.Write(Spec.Product);
            EndHeading(1);
        }

        protected override void PrintCopyright()
        {
            BeginPara();
            m_HtmlWriter.WriteBeginTag("EM");
            WriteClass();
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);
            m_HtmlWriter.Write(Copyright);
            if (Spec.AdditionalCopyright != string.Empty)
            {
                BR();
                m_HtmlWriter.Write(Spec.AdditionalCopyright);
            }
            m_HtmlWriter.WriteEndTag("EM");
            EndPara();

            HR();
        }

        protected override void PrintCommand()
        {
            BeginHeading(3);
            m_HtmlWriter.Write("Command: " + Spec.Command);
            EndHeading(3);

            HR();
        }

        protected override void PrintDescription()
        {
            BeginPara();
            m_HtmlWriter.Write(Escape(Spec.Description));
            EndPara();

            HR();
        }

        /// <summary>
        /// Opens a table that PrintExitCode fills and PrintExitCodesFooter closes; the base class
        /// always calls all three together.
        /// </summary>
        protected override void PrintExitCodesHeading()
        {
            BeginHeading(3);
            m_HtmlWriter.Write("Exit Codes");
            EndHeading(3);

            HR();

            BeginTable();
        }

        /// <summary>
        /// Each code gets one row: the number in one cell and the code's text in a second, each
        /// cell with its own class.
        /// </summary>
        protected override void PrintExitCode(ExitCodeMetaDefinition code)
        {
            BeginTR();

            BeginTD("ZalriLioExitCode");
            m_HtmlWriter.Write(code.Code.ToString());
            EndTD();

            BeginTD("ZalriLioDescription");
            m_HtmlWriter.Write(code.Text);
            EndTD();

            EndTR();
        }

        protected override void PrintExitCodesFooter()
        {
            EndTable();

            HR();
        }

        protected override void PrintOptionsHeading()
        {
            BeginHeading(3);
            m_HtmlWriter.Write("Options");
            EndHeading(3);
        }

        /// <summary>
        /// Writes the argument's syntax in bold after a rule that separates it from the previous
        /// argument. Angle brackets go out as entities because Write emits text unchanged, so a
        /// multi-valued argument "files" with a ',' delimiter shows as
        /// /files:&lt;files1&gt;,&lt;files2&gt;,...,&lt;filesN&gt;.
        /// </summary>
        protected override void PrintArgumentBasicInformation(ArgumentMetaDefinition arg)
        {
            HR();
            
            BeginPara();
            BeginStrong();
            m_HtmlWriter.Write("/");
            m_HtmlWriter.Write(arg.Name);

            if (arg.Values != ValueMultiplicity.None )
            {
                m_HtmlWriter.Write(":");
                if (arg.Type == ArgType.Compound)
                {
                    CompoundTypeMetaDefinition compoundDef = arg.CompoundDefinition;

                    // Component display names are separated by the argument delimiter, with none
                    // after the last, so components "w" and "h" with 'x' give <w>x<h>.
                    for (int i = 0, count = compoundDef.Count; i < count; i++)
                    {
                        m_HtmlWriter.Write("&lt;");
                        m_HtmlWriter.Write(compoundDef[i].DisplayName);
                        m_HtmlWriter.Write("&gt;");
                        if (i < count - 1)
                        {
                            m_HtmlWriter.Write(arg.Delimiter);
                        }
                    }
                }
                else
                {
                    // Without an explicit value name, the argument's own name labels the
                    // placeholder.
                    string valueName = arg.ValueName;
                    if (valueName == null)
                    {
                        valueName = arg.Name;
                    }
                    m_HtmlWriter.Write("&lt;");
                    m_HtmlWriter.Write(valueName);
                    if (arg.Values == ValueMultiplicity.Multi)
                    {
                        m_HtmlWriter.Write("1&gt;");
                        m_HtmlWriter.Write(arg.Delimiter);
                        m_HtmlWriter.Write("&lt;");
                        m_HtmlWriter.Write(valueName);
                        m_HtmlWriter.Write("2&gt;");
                        m_HtmlWriter.Write(arg.Delimiter);
                        m_HtmlWriter.Write("...");
                        m_HtmlWriter.Write(arg.Delimiter);
                        m_HtmlWriter.Write("&lt;");
                        m_HtmlWriter.Write(valueName);
                        m_HtmlWriter.Write("N");
                    }
                    m_HtmlWriter.Write("&gt;");
                }
            }
            EndStrong();
            BR();

            // The alias and Required notes each end in a line break; the default value comes last
            // and is closed by EndPara instead.
            if (arg.Alias != null)
            {
                m_HtmlWriter.Write(" ");
                BeginEm();
                m_HtmlWriter.Write("Alias: ");
                EndEm();
                BeginCode();
                m_HtmlWriter.Write("/" + arg.Alias);
                EndCode();
                BR();
            }

            if (arg.IsRequired)
            {
                BeginEm();
                m_HtmlWriter.Write("Required");
                EndEm();
                BR();
            }

            if (arg.HasDefault)
            {
                BeginEm();
                m_HtmlWriter.Write("Default: ");
                EndEm();
                BeginCode();
                m_HtmlWriter.Write(arg.Default);
                EndCode();
            }
            EndPara();
        }

        /// <summary>
        /// Writer and m_HtmlWriter are the same object during PrintHelp, so this text lands in
        /// sequence with the tags around it.
        /// </summary>
        protected override void PrintArgumentDescription(ArgumentMetaDefinition arg)
        {
            BeginPara();
            Writer.Write(Escape(arg.GetChildElementText("shortDescription")));
            EndPara();

            // Additional text becomes its own paragraph, added only in verbose mode and only when
            // it is not empty.
            if (CommandLine.IsVerboseMode)
            {
                string additionalText = arg.GetChildElementText("additionalText");
                if (!string.IsNullOrEmpty(additionalText))
                {
                    BeginPara();
                    Writer.Write(Escape(additionalText));
                    EndPara();
                }
            }
        }

        /// <summary>
        /// A rule and an H3 heading mark where deprecated options begin; the entries themselves
        /// follow through the normal argument hooks.
        /// </summary>
        protected override void PrintDeprecatedHeader()
        {
            HR();
            
            BeginHeading(3);
            m_HtmlWriter.Write("Deprecated Options");
            EndHeading(3);
        }

        /// <summary>
        /// Opens a table with three header cells, Value, Alias and Description;
        /// PrintEnumerationFooter closes it after the value rows.
        /// </summary>
        protected override void PrintEnumerationValuesHeader(SubTypeMetaDefinition subType)
        {
            BeginTable();
            BeginTH("ZalriLioEnumValues");
            m_HtmlWriter.Write("Value");
            EndTH();
            BeginTH("ZalriLioEnumValues");
            m_HtmlWriter.Write("Alias");
            EndTH();
            BeginTH("ZalriLioEnumValues");
            m_HtmlWriter.Write("Description");
            EndTH();
        }

        protected override void PrintEnumValueDefinition(EnumValMetaDefinition valDef)
        {
            BeginTR();
            BeginTD("ZalriLioEnumValue");
            m_HtmlWriter.Write(valDef.UserValue);
            EndTD();
            BeginTD("ZalriLioEnumAlias");
            // Values without an alias show "-" so the column is never blank.
            m_HtmlWriter.Write(string.IsNullOrEmpty(valDef.UserAlias) ? "-" : valDef.UserAlias);
            EndTD();
            BeginTD("ZalriLioDescription");
            m_HtmlWriter.Write(Escape(valDef.Text));
            EndTD();
            EndTR();
        }

        /// <summary>
        /// A one-cell row inside the same table marks where the deprecated values start.
        /// </summary>
        protected override void PrintDeprecatedEnumValHeader()
        {
            BeginTR();
            BeginTH("ZalriLioEnumValues");
            m_HtmlWriter.Write("Deprecated values");
            EndTH();
            EndTR();
        }

        protected override void PrintEnumerationFooter()
        {
            EndTable();
        }

        protected override void PrintFooter()
        {
            HR();

            m_HtmlWriter.WriteBeginTag("DIV");
            m_HtmlWriter.WriteAttribute("ALIGN", "CENTER");
            m_HtmlWriter.Write(HtmlTextWriter.TagRightChar);

            BeginEm();
            m_HtmlWriter.Write(Copyright);
            EndEm();

            m_HtmlWriter.WriteEndTag("DIV");

            m_HtmlWriter.WriteEndTag("BODY");
            m_HtmlWriter.WriteEndTag("HTML");
        }

        #endregion // Abstract method implementations

        #region Dispose Implementation

        /// <summary>
        /// The HtmlTextWriter exists only after PrintHelp, hence the null check, and it is disposed
        /// only on an explicit Dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_HtmlWriter != null)
                {
                    m_HtmlWriter.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion // Dispose Implementation
    }
}
