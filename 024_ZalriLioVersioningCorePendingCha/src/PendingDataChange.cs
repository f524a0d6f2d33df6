/*
 * A pending change for table data whose selection lives in the wrapped difference's
 * NeedsSynchronization flag. Select and ForceSelect therefore act the same, and SyncObject must be
 * set before either is used or Selected is read.
 */
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public class PendingDataChange : PendingChange
    {
        public PendingDataChange()
        {
            ColumnListToInclude = "";
        }

        public PendingSchemaChange SchemaPendingChange { get; set; }

        public string ColumnListToInclude { get; set; }

        public long RowCount => SyncObject.DifferencesSummary.DifferenceCount(DatabaseDataDifferenceType.All);

        public long TableSize { get; set; }

        /// <summary>
        ///  Only used for warning if the data synchronisation may be problematic for the user
        /// </summary>
        public bool IsTableOversized => RowCount > 1000 && TableSize > 1024 || TableSize > 10 * 1024;

        public IDatabaseDataDifference SyncObject { get; set; }

        public override bool Selected => SyncObject.NeedsSynchronization;

        public override void Select(bool selected)
        {
            ForceSelect(selected);
        }

        public override void ForceSelect(bool selected)
        {
            SyncObject.NeedsSynchronization = selected;
        }
    }
}
