// Stand-in for Aspose.Words' formatting objects (a paid library, not used here): Font,
// ParagraphFormat, Border, BorderCollection, Shading and ListFormat, as plain settings that SQL
// Doc's Word producer and WordStyles set.
using System.Drawing;

namespace Aspose.Words
{
    public class Font
    {
        public string StyleName { get; set; }
        public string Name { get; set; }
        public double Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public Color Color { get; set; }

        public void ClearFormatting()
        {
            StyleName = null;
            Name = null;
            Size = 0;
            Bold = false;
            Italic = false;
            Color = Color.Empty;
        }

        internal Font Clone()
        {
            return (Font) MemberwiseClone();
        }
    }

    public class ParagraphFormat
    {
        public string StyleName { get; set; } = StyleCollection.NameOf(StyleIdentifier.Normal);

        public StyleIdentifier StyleIdentifier
        {
            get { return StyleCollection.IdentifierOf(StyleName); }
            set { StyleName = StyleCollection.NameOf(value); }
        }

        public ParagraphAlignment Alignment { get; set; }
        public bool KeepWithNext { get; set; }
        public double LeftIndent { get; set; }
        public double SpaceBefore { get; set; }
        public double SpaceAfter { get; set; }
        public BorderCollection Borders { get; } = new BorderCollection();

        public void ClearFormatting()
        {
            StyleName = StyleCollection.NameOf(StyleIdentifier.Normal);
            Alignment = ParagraphAlignment.Left;
            KeepWithNext = false;
            LeftIndent = 0;
            SpaceBefore = 0;
            SpaceAfter = 0;
            Borders.LineStyle = LineStyle.None;
        }

        internal ParagraphFormat Clone()
        {
            var copy = new ParagraphFormat { StyleName = StyleName, Alignment = Alignment, KeepWithNext = KeepWithNext, LeftIndent = LeftIndent, SpaceBefore = SpaceBefore, SpaceAfter = SpaceAfter };
            copy.Borders.CopyFrom(Borders);
            return copy;
        }
    }

    public class Border
    {
        public LineStyle LineStyle { get; set; }
        public double LineWidth { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>Setting LineStyle or Color on the collection sets it on every border.</summary>
    public class BorderCollection
    {
        /// <summary>
        /// This stub keeps only the bottom, horizontal and vertical borders, so the collection-wide
        /// LineStyle and Color setters change just those three; the library's BorderCollection also
        /// has Left, Right and Top, and its setters change them too.
        /// </summary>
        public Border Bottom { get; } = new Border();
        public Border Horizontal { get; } = new Border();
        public Border Vertical { get; } = new Border();

        private Border[] All => new[] { Bottom, Horizontal, Vertical };

        public LineStyle LineStyle
        {
            get { return Bottom.LineStyle; }
            set { foreach (var border in All) border.LineStyle = value; }
        }

        public Color Color
        {
            get { return Bottom.Color; }
            set { foreach (var border in All) border.Color = value; }
        }

        internal void Set(LineStyle lineStyle, double lineWidth, Color color)
        {
            foreach (var border in All)
            {
                border.LineStyle = lineStyle;
                border.LineWidth = lineWidth;
                border.Color = color;
            }
        }

        internal void CopyFrom(BorderCollection other)
        {
            var from = other.All;
            var to = All;
            for (var i = 0; i < to.Length; i++)
            {
                to[i].LineStyle = from[i].LineStyle;
                to[i].LineWidth = from[i].LineWidth;
                to[i].Color = from[i].Color;
            }
        }
    }

    public class Shading
    {
        public Color BackgroundPatternColor { get; set; }
    }

    public class ListFormat
    {
        public bool IsListItem { get; private set; }

        /// <summary>
        /// Here this only sets the flag, whereas the library also gives the paragraph a bulleted
        /// list with default formatting.
        /// </summary>
        public void ApplyBulletDefault()
        {
            IsListItem = true;
        }

        public void RemoveNumbers()
        {
            IsListItem = false;
        }
    }
}
