/*
 * Wraps one XML element from an argument definition and gives subclasses helpers that read its
 * text, attributes and child elements, trimming each string result. The element comes either from
 * the constructor or from a single assignment to Definition. Every reader dereferences it, so it
 * must be set before any of them is called.
 */
using System;
using System.Xml;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
    internal abstract class AbstractMetaDefinition
    {
        private XmlElement m_Definition;

        /// <summary>
        /// Leaves Definition unset so that a subclass can assign it once through the property.
        /// </summary>
        internal AbstractMetaDefinition()
        {
        }

        internal AbstractMetaDefinition(XmlElement definition)
        {
            m_Definition = definition;
        }

        protected XmlElement Definition
        {
            get { return m_Definition; }
            set
            {
                // Definition can be assigned only while no element is stored. A second assignment
                // sets exit code Software and throws ArgumentException.
                if (m_Definition != null)
                {
                    ExitCode.Value = ExitCodes.Software;
                    throw new ArgumentException(ArgDefinitionStrings.ERR_DEFINITIONSET);
                }
                m_Definition = value;
            }
        }

        internal string Text
        {
            get
            {
                string text = Definition.InnerText;
                return text == null ? null : text.Trim();
            }
        }

        protected bool HasAttribute(string name)
        {
            // True when the attribute exists, even if its value is empty.
            return Definition.Attributes[name] != null;
        }

        protected string GetAttributeStringValue(string name)
        {
            var attribute = Definition.Attributes[name];
            if (attribute == null)
            {
                return null;
            }

            var str = attribute.InnerText;
            return str == null ? null : str.Trim();
        }

        /// <summary>
        /// Falls back to dflt both when the attribute is missing and when its value is not a
        /// boolean, such as "yes" or "1". bool.Parse accepts both "true" and "True".
        /// </summary>
        protected bool GetAttributeBooleanValue(string name, bool dflt)
        {
            var attribute = Definition.Attributes[name];
            if (attribute == null)
            {
                return dflt;
            }
            try
            {
                return bool.Parse(attribute.Value);
            }
            catch (ArgumentNullException)
            {
                return dflt;
            }
            catch (FormatException)
            {
                return dflt;
            }
        }

        internal string GetChildElementText(string name)
        {
            // Finds the first direct child element with that name and returns null when there is
            // none.
            var element = Definition[name];
            if (element == null)
            {
                return null;
            }

            var str = element.InnerText;
            return str == null ? null : str.Trim();
        }
    }
}
