/*
 * Estimates Word table column widths from how wide each column's content would print.
 * GetColumnSizes walks the columns left to right and offers each an even share of the width still
 * unallocated. A column narrower than its share takes only its natural width; a wider one takes
 * the share, or more if GetStrategyFor gives it the Thieving flag. Leftover width is then handed
 * out according to the column count and the Spacious flag. Natural widths come from GDI+ text
 * measurement in Arial 8, with fixed estimates for images, borders and non-text cells.
 */
using System.Drawing;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using TaggedRun = ZalriLio.SQLDoc.Engine.ContentRender.Model.TaggedRun;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.Word
{
    class TableLayoutHeuristics
    {
        private readonly double m_tableWidth;

        private const ColumnStrategy DEFAULT_STRATEGY = 0;
        private const ColumnStrategy DEFAULT_STRATEGY_HEADERLESS = ColumnStrategy.Thieving;

        public TableLayoutHeuristics(double tableWidth)
        {
            m_tableWidth = tableWidth;
        }

        /// <summary>
        /// Row 0 fixes the column count and supplies the header tags that pick each column's
        /// strategy, so the table needs at least one row, and every row that is not a spanning row
        /// needs at least that many cells.
        /// </summary>
        public double[] GetColumnSizes(Content table)
        {
            Content row0 = table.Children[0];
            int columns = row0.Children.Count;
            double[] sizes = new double[columns];
            double space = m_tableWidth;

            int spaciousCount = 0;

            for (int i = 0; i < columns; i++)
            {
                // Splits what is left evenly: with 300 of width and 3 columns, column 0 is offered
                // 100; if it takes 50, column 1 is offered 250 / 2 = 125.
                double colShare = space / (columns - i);
                ColumnStrategy strategy = GetStrategyFor(table.Tag, row0.Children[i].Tag);
                if ((strategy & ColumnStrategy.Spacious) != 0)
                {
                    spaciousCount++;
                }
                double naturalWidthOfColumn = GetNaturalWidthOfColumn(table, i);
                double allocated;
                if (naturalWidthOfColumn < colShare)
                {
                    allocated = naturalWidthOfColumn;
                }
                else
                {
                    if ((strategy & ColumnStrategy.Thieving) != 0)
                    {
                        // For Thieving columns wider than their share, the last column takes all
                        // remaining space, the second-to-last takes whatever its neighbour's
                        // natural width leaves (at least its share), and earlier columns are
                        // capped at twice their share.
                        switch (columns - i)
                        {
                            case 1:
                                allocated = (space > naturalWidthOfColumn) ? naturalWidthOfColumn : space;
                                break;
                            case 2:
                                if (naturalWidthOfColumn > colShare)
                                {
                                    // Example: with space 250 and share 125, if this column needs
                                    // 200 and the last needs 40, it takes 250 - 40 = 210 and
                                    // leaves exactly 40.
                                    double remainingSpace = space - GetNaturalWidthOfColumn(table, i + 1);
                                    allocated = (remainingSpace > colShare) ? remainingSpace : colShare;
                                }
                                else
                                {
                                    allocated = naturalWidthOfColumn;
                                }
                                break;
                            default:
                                // With share 100, a column needing 250 gets 200, and one needing
                                // 150 gets 150.
                                if (naturalWidthOfColumn > (2 * colShare))
                                {
                                    allocated = 2 * colShare;
                                }
                                else
                                {
                                    allocated = naturalWidthOfColumn;
                                }
                                break;                        
                        }
                    }
                    else
                    {
                        // Columns without Thieving never exceed their share, whatever their
                        // content needs.
                        allocated = colShare;
                    }
                }
                sizes[i] = allocated; 
                space -= sizes[i];
            }
            // Space is left over when columns needed less than they were offered.
            if (space > 0)
            {
                if (columns == 2) 
                {
                    // normally any extra space goes in the first column,
                    // but if the first column fits and both are less than half
                    // we'll spread them evenly
                    if (GetNaturalWidthOfColumn(table, 0) <= sizes[0])
                    {
                        // Example: in a 400-wide table with natural widths 100 and 80, the sizes
                        // are 100 and 80, both under 200, so each becomes 200.
                        if (sizes[0] < m_tableWidth/2 && sizes[1] < m_tableWidth/2)
                        {
                            sizes[0] = m_tableWidth / 2;
                            sizes[1] = m_tableWidth / 2;                            
                        }
                        else
                        {
                            sizes[0] += space;
                        }
                    }
                    else
                    {
                        sizes[0] += space;
                    }
                }
                else if (spaciousCount == 0)
                {
                    // With no Spacious column, the last column absorbs everything left.
                    sizes[sizes.Length - 1] += space;
                }
                else
                {
                    // hand out space evenly to spacious columns
                    for (int i = 0; i < columns; i++)
                    {
                        if (GetStrategyFor(row0.Children[i].Tag, row0.Children[i].Tag).HasFlag(ColumnStrategy.Spacious))
                            sizes[i] += space/spaciousCount;
                    }
                }
            }
            return sizes;
        }

        [System.Flags] private enum ColumnStrategy { Spacious = 1, Thieving = 2}

        /// <summary>
        /// Picked by the header cell's tag: Name columns are Spacious and Thieving; Key, Type,
        /// Datatype and Unique are Thieving; any column of a headerless table is Thieving; anything
        /// else gets no flags, since DEFAULT_STRATEGY is 0.
        /// </summary>
        private static ColumnStrategy GetStrategyFor(Tag tableTag, Tag tag)
        {
            if (tag == Prop.Name)
            {
                return ColumnStrategy.Spacious | ColumnStrategy.Thieving;
            }
            else if (tag == Prop.Key)
            {
                return ColumnStrategy.Thieving;
            }
            else if (tag == Prop.Type)
            {
                return ColumnStrategy.Thieving;
            }
            else if (tag == Prop.Datatype)
            {
                return ColumnStrategy.Thieving;
            }
            else if (tag == Prop.Unique)
            {
                return ColumnStrategy.Thieving;
            }
            else if (tableTag == Tags.HeaderlessTable || tableTag == Tags.HeaderlessPropertyTable)
            {
                return ColumnStrategy.Thieving;
            }
            else
            {
                return DEFAULT_STRATEGY;
            }
        }

        /// <summary>
        /// Returns the widest cell in the column plus cellBorderWidth, skipping spanning rows, so
        /// cells of 30 and 45 give 55.
        /// </summary>
        private double GetNaturalWidthOfColumn(Content table, int columnID)
        {
            double result = 0;
            foreach (Content row in table.Children)
            {
                if (row.Tag != Tags.SpanningRow)
                {
                    Content cell = row.Children[columnID];
                    double cellWidth = GetNaturalWidth(cell) + cellBorderWidth;
                    result = result > cellWidth ? result : cellWidth;
                }
            }
            return result;
        }

        /// <summary>
        /// Text runs are measured; images count 12; empty, yes/no, link-target and
        /// editable-description cells count 0. A container sums its ordinary children but takes
        /// only its widest Description child, returning whichever is larger; any other leaf claims
        /// the whole table width.
        /// </summary>
        private double GetNaturalWidth(Content cell)
        {
            if (cell.Tag == Tags.Run)
            {
                string s = ((TaggedRun)cell.Tagged).Text;
                // 0.8 is a fudge factor
                return graphics.MeasureString(s, defaultFont).Width * 0.8;
            }
            else if (cell.Tag == Tags.Image)
            {
                return GetNaturalWidth((TaggedImage)cell.Tagged);
            }
            else if (cell.Tag == Tags.Empty)
            {
                return 0;
            }
            else if (cell.Tag == Tags.Yes || cell.Tag == Tags.No)
            {
                return 0;
            }
            else if (cell.Tag == Tags.LinkTarget)
            {
                return 0;
            }
            else if (cell.Tag == Tags.EditableDescription)
            {
                return 0;
            }
            else if (cell.Children.Count > 0 || cell.Tag == Tags.Group)
            {
                double maxDescWidth = 0.0;
                double blockWidth = 0.0;
                foreach (var child in cell.Children)
                {
                    if (child.Tag == Style.Description)
                    {
                        double descWidth = GetNaturalWidth(child);
                        if (descWidth > maxDescWidth)
                        {
                            maxDescWidth = descWidth;
                        }
                    }
                    else
                    {
                        blockWidth += GetNaturalWidth(child);
                    }
                }
                // Children of 40 and 30 plus a 60-wide description give max(70, 60) = 70.
                return maxDescWidth > blockWidth ? maxDescWidth : blockWidth;
            }
            return m_tableWidth;
        }

        /// <summary>
        /// Created once and shared by every instance, only to give MeasureString a drawing surface.
        /// </summary>
        private static readonly Image image = new Bitmap(1, 1);
        private static readonly Graphics graphics = Graphics.FromImage(image);
        private static readonly Font defaultFont = new Font("Arial", 8);

        private static double GetNaturalWidth(TaggedImage i)
        {
            return 12.0; // fudge
        }
        
        private const double cellBorderWidth = 10.0; // fudge factor
    }
}
