// Stand-in for Aspose.Words' style collection (a paid library, not used here): a document's
// styles by name, holding Normal and Heading 1-9 from the start, as a new Word document does.
using System;
using System.Collections.Generic;

namespace Aspose.Words
{
    public class StyleCollection
    {
        private readonly Dictionary<string, DocumentStyle> m_Styles = new Dictionary<string, DocumentStyle>(StringComparer.OrdinalIgnoreCase);

        internal StyleCollection()
        {
            for (var identifier = StyleIdentifier.Normal; identifier <= StyleIdentifier.Heading9; identifier++)
            {
                Add(StyleType.Paragraph, NameOf(identifier));
            }
        }

        /// <summary>The style of that name, or null when the document has none.</summary>
        public DocumentStyle this[string name]
        {
            get { return m_Styles.TryGetValue(name, out var style) ? style : null; }
        }

        public DocumentStyle this[StyleIdentifier identifier]
        {
            get { return this[NameOf(identifier)]; }
        }

        /// <summary>Adds a new style; a name already taken throws.</summary>
        public DocumentStyle Add(StyleType type, string name)
        {
            var style = new DocumentStyle(type, name);
            m_Styles.Add(name, style);
            return style;
        }

        internal static string NameOf(StyleIdentifier identifier)
        {
            return identifier == StyleIdentifier.Normal ? "Normal" : "Heading " + (identifier - StyleIdentifier.Heading1 + 1);
        }

        internal static StyleIdentifier IdentifierOf(string name)
        {
            for (var identifier = StyleIdentifier.Normal; identifier <= StyleIdentifier.Heading9; identifier++)
            {
                if (string.Equals(NameOf(identifier), name, StringComparison.OrdinalIgnoreCase))
                    return identifier;
            }
            return StyleIdentifier.User;
        }
    }

    /// <summary>One named style (the library calls it Style, a name SQL Doc's tagging model also uses).</summary>
    public class DocumentStyle
    {
        internal DocumentStyle(StyleType type, string name)
        {
            Type = type;
            Name = name;
        }

        public string Name { get; }
        public StyleType Type { get; }
        public string BaseStyleName { get; set; }
        public Font Font { get; } = new Font();
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
    }
}
