/*
 * Describes one documented exit code read from an XML element. The numeric value is parsed from
 * the "value" attribute each time Code is read and paired with the element's text for help output,
 * and CompareTo orders codes by that number.
 */
using System;
using System.Xml;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
    internal class ExitCodeMetaDefinition : AbstractMetaDefinition, IComparable<ExitCodeMetaDefinition>
    {
        private const string ATTR_VALUE = "value";

        internal ExitCodeMetaDefinition(XmlElement element) : base(element)
        {
        }

        internal int Code
        {
            get
            {
                // int.Parse throws if the attribute is missing or is not an integer.
                return int.Parse(GetAttributeStringValue(ATTR_VALUE));
            }
        }

        public string Description
        {
            get
            {
                // The code is right-aligned in five columns, so 3 becomes "    3 - " followed by
                // the trimmed text.
                return Code.ToString().PadLeft(5, ' ') + " - " + StringUtils.FormatFixedWidth(Text, ConsoleHelper.Columns, 8).Trim();
            }
        }

        public override string ToString()
        {
            return Description;
        }

        public int CompareTo(ExitCodeMetaDefinition obj)
        {
            return this.Code - obj.Code;
        }
    }
}
