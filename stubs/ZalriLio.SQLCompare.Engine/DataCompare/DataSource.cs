// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): a data source
// to compare, a live database or a scripts folder.
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public abstract class DataSource
    {
        /// <summary>The source's tables with their columns and keys; rows come with LoadRows.</summary>
        public abstract IList<TableData> GetTables();

        public abstract void LoadRows(TableData table);

        /// <summary>Makes this source's data match the first source's for the given tables.</summary>
        public abstract void Synchronize(IList<TableDifference> differences);
    }
}
