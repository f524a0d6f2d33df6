/*
 * Wraps an index as a standard adapter and also records the view or table the index belongs to. A
 * null view or table is rejected when the adapter is built.
 */
using System;
using ZalriLio.SQLCompare.Engine;
using Index = ZalriLio.SQLCompare.Engine.Index;

namespace ZalriLio.DependencyViewer.Engine
{
    public class IndexDatabaseObjectAdapter : StandardDatabaseObjectAdapter
    {
        public IndexDatabaseObjectAdapter(ViewTableSuperClass viewTable, Index index) : base(index)
        {
            if (viewTable == null) throw new ArgumentNullException("viewTable");
            ViewOrTable = viewTable;
        }

        internal ViewTableSuperClass ViewOrTable { get; set; }
    }
}
