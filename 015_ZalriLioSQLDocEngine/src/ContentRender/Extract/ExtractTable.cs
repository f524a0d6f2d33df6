/*
 * Collects documentation data for a table. ExtractProperties adds storage, partitioning,
 * full-text, compression, row count and timestamp values, plus the history table's details for
 * system-versioned tables. ExtractExtraSections builds the column, index, statistics, trigger,
 * constraint and foreign key sections. Row counts go through the project's SQL query executor, and
 * a failure there is logged and shown as an empty value. AdditionalIcons marks columns that belong
 * to a foreign key or check constraint, and subclasses can supply their own Table and override the
 * description lookups.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using log4net;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Sections = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Sections;
using Prop=ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;
using Index = ZalriLio.SQLCompare.Engine.Index;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractTable : ExtractViewTableBase, IHasPermissions
    {
        #region Static Fields

        /// <summary>
        /// Shared logger for errors raised while reading row counts.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger( "ExtractTable" );

        #endregion

        #region Constants and Fields

        private readonly Table m_Table;

        #endregion
        
        #region Constructors and Destructors

        /// <summary>
        /// Casts the node's compare object directly rather than going through Item. A non-Table
        /// object throws InvalidCastException here.
        /// </summary>
        internal ExtractTable( RenderContext render,[NotNull] ObjectNode node )
            : this(render, node, (Table) node.SqlCompareObject)
        { }

        protected ExtractTable( RenderContext render,[NotNull] ObjectNode node, [NotNull] Table table )
            : base(render, node, table)
        {
            m_Table = table;
        }
        #endregion

        #region Public Properties

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        #endregion
        #region Public Methods
        public override void ExtractExtraSummaryTableProperties()
        {
            //do nothing
        }

        public override void ExtractProperties()
        {
            if( m_Table != null )
            {
                Add( Prop.Collation, DefaultCollation );
                // Partitioned tables list the scheme, the partitioning column and the distinct
                // file groups instead of a single file group.
                if (!m_Table.IsPartitioned)
                {
                    Add(Prop.FileGroup, m_Table.FileGroup);
                    Add(Prop.FilestreamFileGroup, m_Table.FilestreamFileGroup);
                }
                else
                {
                    Add(Prop.IsPartitioned, true);
                    Add(Prop.PartitionedColumn, m_Table.PartitionedField.Name);
                    Add(Prop.PartitionScheme, LinkToSQLCompareObjectName(m_Table.PartitionScheme));
                    Add(Prop.FileGroups, GetFileGroupList(m_Table));

                    // In this branch FilestreamFileGroup holds a partition scheme name, which
                    // GetFileStreamFileGroupList matches against the database's schemes.
                    if (m_Table.FilestreamFileGroup != null)
                    {
                        Add(Prop.FilestreamPartitonScheme, LinkToSQLCompareObject(m_Table.FilestreamFileGroup, SQLDocObjectType.PartitionScheme));
                        Add(Prop.FilestreamFileGroups, GetFileStreamFileGroupList(m_Table));
                    }
                }

                Add( Prop.Heap, GetIsHeap( m_Table ) );
                Add( Prop.FullTextCatalog, LinkToSQLCompareObjectName( m_Table.CatalogUsedForFullTextIndex ) );
                // The key index name is read only when the table has a full-text index.
                Add( Prop.FullTextKeyIndex, m_Table.HasFullTextIndex ? m_Table.KeyIndexForFullTextIndex.Name : null );
                Add( Prop.FullTextStoplist, LinkToSQLCompareObjectName( m_Table.FullTextStoplist ) );

                if( m_Table.DataCompressionPartitions != null && m_Table.DataCompressionPartitions.Count > 0 )
                {
                    var compressionString = GetDataCompressionString( m_Table.DataCompressionPartitions );

                    // A compression string of exactly "NONE" adds no Compression entry. A null or
                    // empty partition list also adds none.
                    if (compressionString != "NONE")
                    {
                        Add(Prop.Compression, compressionString);
                    }
                }
                
                int rules;
                int nMax;
                bool hasIdentity;
                // Fills rules, nMax and hasIdentity by walking the table's fields. See GetRowInfo
                // for how nMax is summed.
                GetRowInfo( out rules, out nMax, out hasIdentity );

                string created;
                string updated;
                GetCreatedAndModified( out created, out updated );
                Add( Prop.RowCount, GetRowCount() );
                Add( Prop.IsMemoryOptimized, m_Table.IsMemoryOptimized);
                // The table's own created and updated values are added here, before the temporal
                // branch reuses these variables for the history table.
                Add( Prop.Created, created );
                Add( Prop.Updated, updated );
                if (m_Table.TemporalType == TemporalType.SystemVersioned)
                {
                    GetCreatedAndModified(out created, out updated, m_Table.HistoryTableFullyQualifiedName);
                    Add( Prop.TemporalSystemVersionTable, true );
                    Add( Prop.TemporalRemoteDataArchive, m_Table.RemoteDataArchiveState.ToString() );
                    Add( Prop.TemporalHistoryTable, m_Table.HistoryTableFullyQualifiedName );
                    // The history row count uses the history table's fully qualified name with no
                    // owner, unlike the main count.
                    Add( Prop.TemporalHistoryRowCount, GetTemporalRowCount() );
                    Add( Prop.TemporalHistoryCreated, created );
                    Add( Prop.TemporalHistoryUpdated, updated );
                }
            }
            else
            {
                Add(Prop.Collation, Prop.FileGroup, Prop.FilestreamFileGroup, Prop.IsPartitioned, Prop.PartitionedColumn, Prop.PartitionScheme, Prop.FileGroups, 
                        Prop.FilestreamPartitonScheme, Prop.FilestreamFileGroups, Prop.Heap, Prop.FullTextCatalog, Prop.FullTextKeyIndex, Prop.FullTextStoplist, 
                        Prop.Compression, Prop.RowCount, Prop.Created, Prop.Updated );
            }
        }
        public override void ExtractExtraSections()
        {
            // Each section helper opens and closes its own section. This list fixes which sections
            // are built and the order in which they are called.
            AddColumns();
            AddComputedColumnDefinitions();
            AddIndexes();
            AddStatistics();
            AddSpatialIndexes();
            AddTriggers();
            AddCheckConstraint();
            AddForeignKeys();
        }

        #endregion
        
        #region Methods

        protected override void AdditionalIcons(ContentBuilder cb, IField field, ViewTableSuperClass vt )
        {
            // Only Table instances carry foreign keys and check constraints, so any other view or
            // table object gets no extra icons.
            var table = vt as Table;

            if (table == null)
            {
                return;
            }

            foreach( ForeignKey key in table.ForeignKeys )
            {
                // A constraint marks the column when looking up the column's name in the
                // constraint's field list returns this same field.
                if( key.Fields[ field.Name] == field )
                    cb.Add( GetIcon( key ) );
            }

            foreach( CheckConstraint constraint in table.CheckConstraints )
            {
                if( constraint.Fields[ field.Name ] == field )
                    cb.Add( GetIcon( constraint ) );
            }

        }
        protected void AddCheckConstraint()
        {
            // The section and table are opened and closed even when m_Table is null, so each Begin
            // call keeps its matching End call.
            BeginSection( Sections.CheckConstraints );
            BeginTable();
            if( m_Table != null )
            {
                foreach( CheckConstraint c in m_Table.CheckConstraints )
                {
                    BeginRow();
                    Add( Prop.Name, c.Name );
                    // Checked and Replication are the inverses of NoCheck and NotForReplication.
                    Add( Prop.Checked, !c.NoCheck );
                    Add( Prop.Replication, !c.NotForReplication );
                    Add( Prop.OnColumn, ConcatenateFields( c.Fields ) );
                    Add( Prop.Constraint, c.Text );
                    Add( Prop.Description, GetCheckConstraintDescription( c ) );
                    EndRow();
                }
            }
            EndTable();
            EndSection();
        }
        protected override Content GetFieldDescription( IField field )
        {
            return GetDescriptionForChild( SQLDocObjectType.Field, field.Name );
        }

        protected override Content GetIndexDescription( Index index )
        {
            return GetDescriptionForIndex( SQLDocObjectType.Index_Table, index );
        }

        protected override Content GetTriggerDescription( Trigger trigger )
        {
            return GetDescriptionForChild( SQLDocObjectType.Trigger_Table, trigger.Name );
        }

        protected virtual Content GetCheckConstraintDescription( CheckConstraint constraint )
        {
            return GetDescriptionForChild( SQLDocObjectType.CheckConstraint, constraint.Name );
        }

        protected virtual Content GetForeignKeyDescription( ForeignKey constraint )
        {
            return GetDescriptionForChild( SQLDocObjectType.ForeignKey_Table, constraint.Name );
        }

        private static string GetFileGroupList(Table table)
        {
            // Distinct removes repeated file groups, so a scheme mapping partitions to FG1, FG1
            // and FG2 lists "FG1, FG2".
            return string.Join(", ", table.PartitionScheme.FileGroups.Distinct());
        }

        private static string GetFileStreamFileGroupList(Table table)
        {
            // Returns null when no partition scheme in the database has the filestream name, and
            // that null is what gets passed to Add.
            var fileStreamPartitionScheme = table.Database.PartitionSchemes.FirstOrDefault(partitionScheme => partitionScheme.Name == table.FilestreamFileGroup);

            return fileStreamPartitionScheme == null ? null : string.Join(", ", fileStreamPartitionScheme.FileGroups.Distinct());    
        }

        private static bool GetIsHeap(Table table)
        {
            // A table is a heap when no index is a clustered RelationalIndex. A table with no
            // indexes at all counts as a heap, because All is true on an empty sequence.
            return table.Indexes.All(index => !(index is RelationalIndex) || !(index as RelationalIndex).Clustered);
        }

        /// <summary>
        /// Counts fields that have a rule and notes whether any field is an identity. It also sums
        /// DefinedSize into nMax, skipping -1 and counting NVarChar and NChar sizes twice, so
        /// VarChar(10) plus NVarChar(20) gives 10 + 20 + 20 = 50.
        /// </summary>
        private void GetRowInfo( out int rules, out int nMax, out bool hasIdentity )
        {
            rules = 0;
            nMax = 0;
            hasIdentity = false;
            foreach( IField field in m_Table.Fields )
            {
                if( field.Rule != null )
                { rules++; }

                if( field.Identity )
                { hasIdentity = true; }

                if( field.DefinedSize != -1 )
                {
                    nMax = nMax + field.DefinedSize;
                    if( field.SqlType == SqlType.NVarChar || field.SqlType == SqlType.NChar )
                    {
                        nMax = nMax + field.DefinedSize;
                    }
                }
            }
        }

        /// <summary>
        /// Builds "KeyName: ", then the referenced table's qualified name once, then each key
        /// field's qualified name separated by backslashes. A key with no fields gives just
        /// "KeyName: ".
        /// </summary>
        private string GetForeignKeyNameForIcon( ForeignKey key )
        {
            string name = key.Name + ": ";
            bool first = true;
            foreach( IField field in key.Fields )
            {
                if( first )
                {
                    name = name + key.ReferencedTable.FullyQualifiedName + ".";
                }
                else
                {
                    name += "\\";
                }
                name += field.FullyQualifiedName;
                first = false;
            }
            return name;
        }

        private Content GetIcon( ForeignKey key )
        {
            string name = GetForeignKeyNameForIcon( key );
            // Passes true as the third argument. The check constraint icon instead uses
            // GetImageLink with a "name : text" label.
            return GetImage( Sections.ForeignKeys, name, true );
        }

        private Content GetIcon( CheckConstraint constraint )
        {
            return GetImageLink( Sections.CheckConstraints, string.Format( "{0} : {1}", constraint.Name, constraint.Text ) );
        }

        private void AddForeignKeys()
        {
            BeginSection( Sections.ForeignKeys );
            BeginTable();
            if( m_Table != null )
            {
                foreach( ForeignKey fk in m_Table.ForeignKeys )
                {
                    BeginRow();
                    Add(Prop.Name, fk.Name );
                    Add(Prop.NoCheck, fk.NoCheck );
                    Add(Prop.Replication, !fk.NotForReplication );
                    // NoAction shows as null, and any other referential action shows its enum
                    // name.
                    Add(Prop.Update, fk.UpdateReferentialAction != ReferentialAction.NoAction ? fk.UpdateReferentialAction.ToString() : null);
                    Add(Prop.Delete, fk.DeleteReferentialAction != ReferentialAction.NoAction ? fk.DeleteReferentialAction.ToString() : null);
                    Add(Prop.Columns, GetForeignKeyFields( fk ) );
                    Add(Prop.Description, GetForeignKeyDescription( fk ) );
                    EndRow();
                }
            }
            EndTable();
            EndSection();
        }


        /// <summary>
        /// Writes one line per key field, separated by newlines. A field with a referenced field at
        /// the same position gets "-&gt;" and a link labelled with the referenced table's name and
        /// that column's qualified name. Fields past the end of ReferencedFields show only their
        /// own name.
        /// </summary>
        private Content GetForeignKeyFields( ForeignKey key )
        {
            int index = 0;
            var builder = new ContentBuilder();
            bool first = true;
            // References to a FileTable resolve column names against AllFields rather than Fields.
            Fields refFields = ( key.ReferencedTable is FileTable ) ? ( key.ReferencedTable as FileTable ).AllFields 
                                                                    : key.ReferencedTable.Fields;
            foreach( IField field in key.Fields )
            {
                if( !first )
                {
                    builder.AddRun( "\n" );
                }
                builder.AddRun( field.Name );
                if( index < key.ReferencedFields.Count )
                {
                    builder.AddRun( "->" );

                    string refname = key.ReferencedFields[ index ].Name;
                    builder.Add( LinkToSQLCompareObject( key.ReferencedTable, key.ReferencedTable.FullyQualifiedName + ".[" + refFields[ refname ].FullyQualifiedName + "]" ) );

                }
                index++;
                first = false;
            }
            return builder.ToContent();
        }

        /// <summary>
        /// Works like GetRowCount but queries the history table. Failures are logged under the
        /// "GetRowCount" label as well.
        /// </summary>
        private Content GetTemporalRowCount()
        {
            var count = string.Empty;
            try
            {
                if ( Type == SQLDocObjectType.Table )
                {
                    count = Render.Project.SQLQueryExecutor.GetTableRowCount(Project, Node.DatabaseName, m_Table.HistoryTableFullyQualifiedName, null);
                }
            }
            catch(Exception e)
            {
                s_Log.Error( "GetRowCount", e );
            }

            return Run( count );
        }

        /// <summary>
        /// Queries by table name and owner only when the node type is Table. Any other type, or an
        /// exception, leaves an empty string, and the exception is logged rather than rethrown.
        /// </summary>
        private Content GetRowCount()
        {
            var count = String.Empty;
            try
            {
                if( Type == SQLDocObjectType.Table )
                {
                    count = Render.Project.SQLQueryExecutor.GetTableRowCount(Project, Node.DatabaseName, m_Table.Name, m_Table.Owner);
                }
            }
            catch( Exception e )
            {
                s_Log.Error( "GetRowCount", e );
            }

            return Run( count );
        }
        #endregion
    }
}
