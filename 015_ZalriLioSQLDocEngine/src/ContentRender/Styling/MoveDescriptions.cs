/*
 * Rebuilds tables so the Description column no longer occupies its own cell in each row. With
 * InNameCell, the default, the row's description is appended inside its name-styled cell after a
 * line break; with InSpanningRow it is written into a spanning row emitted after each row, padded
 * with empty cells. The header row fixes which column holds the description, each row saves its
 * description cell before its children are rebuilt, and DoNameCell reads that saved cell, so the
 * header must precede the rows and state is reset at each table.
 */
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using Aspose.Words;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Styling
{
    class MoveDescriptions : ContentRebuilder
    {
        public enum Strategy
        {
            /// <summary>
            /// Moves description to the next row, never to a column to the right.
            /// </summary>
            InSpanningRow,
            /// <summary>
            /// Moves description to below the first column, defaulting to "InSpanningRow" if there is no first column.
            /// </summary>
            InNameCell
        }

        private readonly Strategy m_Strategy;

        /// <summary>
        /// Per-table state shared between the handlers; DoTable resets all three to their
        /// no-description values.
        /// </summary>
        int columnCount;
        Content currentDescription;
        int m_DescriptionColumn;

        public MoveDescriptions()
            : this(Strategy.InNameCell)
        {
        }

        public MoveDescriptions(Strategy strategy)
        {
            m_Strategy = strategy;
            OnTag(Tags.Table, DoTable);
            OnTag(Tags.HeaderRow, DoHeaderRow);
            OnTag(Tags.Row, DoRow);
            if (m_Strategy == Strategy.InNameCell)
            {
                OnTag(Style.NameStyle, DoNameCell);
            }
        }

        public static Content ApplyTo(Content c)
        {
            // Runs a fresh instance, so state from earlier calls never carries over.
            return new MoveDescriptions().Apply(new List<Content> { c });
        }

        private void DoTable(Content content)
        {
            m_DescriptionColumn = -1;
            currentDescription = null;
            columnCount = -1;

            BeginTable();
            Rebuild(content.Children);
            EndTable();
        }

        private void DoHeaderRow(Content content)
        {
            // Only the first Description cell is taken; if none exists the column stays -1 and no
            // cell is skipped.
            int c = 0;
            foreach (Content child in content.Children)
            {
                if (child.Tag == Prop.Description)
                {
                    m_DescriptionColumn = c;
                    break;
                }
                c++;
            }

            // E.g. a header of four cells including the description gives 3; a spanning row then
            // holds the description plus two empty cells, three in all.
            columnCount = content.Children.Count - 1;

            Begin(Tags.HeaderRow);
            rebuildChildrenExcluding(content, m_DescriptionColumn);
            // no blank spanning row needed because we extracted the description into a new row
            End(Tags.HeaderRow);
        }

        private void DoRow(Content content)
        {
            if (m_DescriptionColumn != -1)
            {
                // Saved before rebuilding the row, because DoNameCell runs during that rebuild and
                // reads it.
                currentDescription = content.Children[m_DescriptionColumn];
            }

            BeginRow();
            rebuildChildrenExcluding(content, m_DescriptionColumn);
            EndRow();

            if (m_DescriptionColumn >= 0 && m_Strategy == Strategy.InSpanningRow)
            {
                Begin(Tags.SpanningRow);
                Rebuild(currentDescription);
                for (int i = 1; i < columnCount; i++)
                {
                    Add(Empty());
                }
                End(Tags.SpanningRow);
            }
        }

        private void DoNameCell(Content content)
        {
            Begin(Style.NameStyle);
            Rebuild(content.Children);
            if (m_DescriptionColumn >= 0 && currentDescription != null)
            {
                Begin(Style.Description);
                Add(Run(ControlChar.LineBreak));
                Rebuild(currentDescription.Children);
                End(Style.Description);
            }
            End(Style.NameStyle);
        }

        /// <summary>
        /// A columnID of -1 matches no index, so every child is rebuilt.
        /// </summary>
        private void rebuildChildrenExcluding(Content row, int columnID)
        {
            for (int i = 0; i < row.Children.Count; ++i)
            {
                if (i == columnID)
                {
                    continue;
                }
                Rebuild(row.Children[i]);
            }
        }
    }
}
