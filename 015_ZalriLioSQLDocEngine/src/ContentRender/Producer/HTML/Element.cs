/*
 * Models an HTML element as a registered label plus attribute name/value pairs, and renders its
 * opening and closing tags. The static constructor builds two name-keyed dictionaries and then
 * creates an Elements instance. That runs Elements' static field initializers, and each one calls
 * New to register one standard tag. Get looks up those shared instances by name. Callers attach
 * attributes by copying an instance through the public constructor, so the registered instance
 * holds no per-use attributes.
 */
using System.Collections.Generic;
using System.IO;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using System.Web;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    internal class Element : ITagged
    {
        #region Element Factory

        static Element()
        {
            s_ElementNames = new Dictionary<string, ElementLabel>();

            s_Elements = new Dictionary<string, Element>();

            // Must come after both dictionaries exist, because creating Elements runs its static
            // field initializers, and each one calls New, which adds to them.
            new Elements();
        }

        private static readonly Dictionary<string, ElementLabel> s_ElementNames;

        private static readonly Dictionary<string, Element> s_Elements;

        #endregion

        private readonly IDictionary<string, string> m_Attrs;

        private Element(ElementLabel label, bool empty, params string[] attrs)
        {
            m_Attrs = new Dictionary<string, string>();
            Label = label;
            Empty = empty;

            AddAttrs(attrs);
        }

        /// <summary>
        /// Copies the label, the emptiness flag and the original's attributes into a new
        /// dictionary, then appends attrs; a key already present in the original throws instead of
        /// overriding it.
        /// </summary>
        public Element(Element original, params string[] attrs)
        {
            Label = original.Label;
            Empty = original.Empty;
            m_Attrs = new Dictionary<string, string>(original.m_Attrs);

            AddAttrs(attrs);
        }

        public ElementLabel Label { get; private set; }
        public bool Empty { get; private set; }

        private string Name
        {
            get { return Label.Name; }
        }

        public Tag Tag
        {
            get { return Label; }
        }

        public bool Equals(ITagged other)
        {
            Element that = other as Element;
            return that != null && Tag == that.Tag && m_Attrs == that.m_Attrs;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was never registered through New.
        /// </summary>
        public static Element Get(string name)
        {
            return s_Elements[name];
        }

        #region Output

        public string BeginTag()
        {
            return BeginTag(false);
        }

        /// <summary>
        /// Writes the name, then each attribute with its value HTML-attribute-encoded, then the
        /// closer: DIV copied with "class", "x" gives &lt;div class="x"&gt;, and BR with isEmptyXML
        /// true gives &lt;br /&gt;.
        /// </summary>
        public string BeginTag(bool isEmptyXML)
        {
            StringWriter stringWriter = new StringWriter();
            stringWriter.Write("<");
            stringWriter.Write(Name);

            foreach (KeyValuePair<string, string> e in m_Attrs)
            {
                stringWriter.Write(" " + e.Key + "=" + "\"" + HttpUtility.HtmlAttributeEncode(e.Value) + "\"");
            }

            // Emit a '/' only if we've been asked to write XML-formatted
            // tags and this is a closed ('XHTML') tag.
            if (isEmptyXML && Empty) stringWriter.Write(" /");
            stringWriter.Write(">");
            return stringWriter.ToString();
        }

        public string EndTag()
        {
            return string.Format("</{0}>", Name);
        }

        public override string ToString()
        {
            return BeginTag();
        }

        #endregion

        #region Implementation

        internal static Element NewEmpty(string name)
        {
            return New(name, true);
        }

        internal static Element New(string name)
        {
            return New(name, false);
        }

        /// <summary>
        /// Registers the name in both dictionaries; a second call with the same name throws from
        /// Dictionary.Add.
        /// </summary>
        internal static Element New(string name, bool empty)
        {
            ElementLabel label = new ElementLabel(name);
            s_ElementNames.Add(name, label);
            var result = new Element(label, empty);
            s_Elements.Add(name, result);
            return result;
        }

        /// <summary>
        /// Reads attrs as alternating name and value, so "class", "x", "id", "y" adds two
        /// attributes; an odd length throws on the missing value, and a repeated name throws from
        /// Dictionary.Add.
        /// </summary>
        private void AddAttrs(string[] attrs)
        {
            for (int i = 0; i < attrs.Length; i += 2)
            {
                string left = attrs[i];
                string right = attrs[i + 1];
                m_Attrs.Add(left, right);
            }
        }

        #endregion
    }
}
