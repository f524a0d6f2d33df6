/*
 * Debug-only pass that walks a content tree and visits each table not tagged as processed. Verify
 * is marked Conditional("DEBUG"), so calls to it are dropped when DEBUG is not defined, and the
 * private constructor leaves Verify as the only entry point.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Styling
{
    class TableVerifier : ContentRebuilder
    {
        TableVerifier()
        {
            OnTag(Tags.Table, VerifyTable);
        }

        [Conditional("DEBUG")]
        public static void Verify(Content content)
        {
            new TableVerifier().Apply(new List<Content>() { content });
        }

        static void VerifyTable(Content table)
        {
            // IsA walks the parent chain, so tables tagged with any descendant of ProcessedTable
            // are skipped too.
            if (table.Tag.IsA(Tags.ProcessedTable))
            {
                return;
            }

            // Assumes the table has at least one row.
            int expectedColumns = table.Children[0].Children.Count;
            for (int i = 0; i < table.Children.Count; ++i)
            {
                Content row = table.Children[i];
                bool header = row.Tag.IsA(Tags.HeaderRow); // throw away the result this is just a check that the tag is a header row
                if (row.Tag == Tags.SpanningRow)
                {
                    for (int j = 1; j < row.Children.Count; j++) // start at 1, span should be placed in first column
                    {
                        Content cell = row.Children[j];
                    }
                }
            }
        }
    }
}
