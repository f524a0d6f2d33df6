// Stand-in for Aspose.Words.Tables (a paid library, not used here): the table, cell and row
// formatting that SQL Doc's Word producer sets, as plain settings.
using System.Drawing;

namespace Aspose.Words.Tables
{
    public enum CellVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    public enum CellMerge
    {
        None,
        First,
        Previous
    }

    public enum TextWrapping
    {
        None,
        Around
    }

    public class Table
    {
        public double LeftPadding { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public BorderCollection Borders { get; } = new BorderCollection();

        public void SetBorders(LineStyle lineStyle, double lineWidth, Color color)
        {
            Borders.Set(lineStyle, lineWidth, color);
        }
    }

    /// <summary>A width in points, or Auto (no preferred width).</summary>
    public sealed class PreferredWidth
    {
        public static readonly PreferredWidth Auto = new PreferredWidth(null);

        private PreferredWidth(double? points)
        {
            Points = points;
        }

        /// <summary>
        /// Null stands for Auto in this stub, which offers only Auto and point widths; the
        /// library's PreferredWidth reports a Type (Auto, Percent or Points) with a Value and also
        /// has FromPercent.
        /// </summary>
        public double? Points { get; }

        public static PreferredWidth FromPoints(double points)
        {
            return new PreferredWidth(points);
        }
    }

    public class CellFormat
    {
        public Shading Shading { get; } = new Shading();
        public double Width { get; set; }
        public PreferredWidth PreferredWidth { get; set; } = PreferredWidth.Auto;
        public CellVerticalAlignment VerticalAlignment { get; set; }
        public CellMerge HorizontalMerge { get; set; }

        public void ClearFormatting()
        {
            Shading.BackgroundPatternColor = Color.Empty;
            Width = 0;
            PreferredWidth = PreferredWidth.Auto;
            VerticalAlignment = CellVerticalAlignment.Top;
            HorizontalMerge = CellMerge.None;
        }
    }

    public class RowFormat
    {
        public BorderCollection Borders { get; } = new BorderCollection();

        public void ClearFormatting()
        {
            Borders.Set(LineStyle.None, 0, Color.Empty);
        }
    }
}
