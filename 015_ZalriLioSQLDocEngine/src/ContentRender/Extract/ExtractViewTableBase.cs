/*
 * Turns one table or view object into the documentation sections shared by both kinds: columns
 * with key icons and type details, computed column definitions, indexes, statistics, spatial
 * indexes, triggers, and creation and modification times. Each Add method opens a section and a
 * table, writes one BeginRow/Add/EndRow group per item, then closes the table and section, so
 * callers choose the section order. When the held object is null, the sections are still opened
 * and closed but have no rows. Subclasses supply the descriptions of fields, indexes and triggers
 * and may append extra column icons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.TablesViews.Enums;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Index = ZalriLio.SQLCompare.Engine.Index;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    /// <summary>
    /// Base for table and view extractors; it reports the held object's extended properties through
    /// IHasExtendedProperties.
    /// </summary>
    internal abstract class ExtractViewTableBase : ExtractDatabaseObject, IHasExtendedProperties
    {
        /// <summary>
        /// May be null; most section builders check it. The two-out-parameter GetCreatedAndModified
        /// reads it without a check, so callers need it non-null there.
        /// </summary>
        readonly ViewTableSuperClass m_ViewTable;
        /// <summary>
        /// Null means either not yet worked out or that the columns have no single shared
        /// collation; in both cases the next read of DefaultCollation works it out again.
        /// </summary>
        string m_DefaultCollation;

        // ReSharper disable once ClassNeverInstantiated.Global
        protected ExtractViewTableBase(RenderContext render, ObjectNode node) : this(render, node, (ViewTableSuperClass)node.SqlCompareObject)
        {
        }

        protected ExtractViewTableBase(RenderContext render, ObjectNode node, ViewTableSuperClass vt) : base(render, node)
        {
            m_ViewTable = vt;
        }

        protected string DefaultCollation
        {
            get
            {
                // A mixed-collation table leaves this null, so the scan over all fields repeats on
                // every read, once per column row in AddColumns.
                if (m_DefaultCollation == null)
                {
                    WorkOutDefaultCollation();
                }
                return m_DefaultCollation;
            }
        }

        /// <summary>
        /// Yields null when no table or view object is held.
        /// </summary>
        public virtual ExtendedProperties ExtendedProperties => m_ViewTable?.ExtendedProperties;

        /// <summary>
        /// Builds the compression text for an index. Null input gives null, and an empty dictionary
        /// gives "NONE". For {1: Page, 2: None} it gives "PAGE ON PARTITIONS (1), NONE ON
        /// PARTITIONS (2)". For {1: Row} it gives just "ROW". If every entry is None, it gives a
        /// single "NONE" whatever the partition count. Entries appear in the dictionary's
        /// enumeration order.
        /// </summary>
        protected static string GetDataCompressionString(ZalriLio.SQLCompare.Engine.IReadOnlyDictionary<int, DataCompression> dataCompressionPartitions)
        {
            if (dataCompressionPartitions == null)
            {
                return null;
            }
            var sb = new StringBuilder();
            bool compressionFound = false;
            foreach (var keyValuePair in dataCompressionPartitions)
            {
                // Every entry appends non-empty text, so the separator goes only between entries.
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                switch (keyValuePair.Value)
                {
                    case DataCompression.None:
                        sb.Append("NONE");
                        break;
                    case DataCompression.Page:
                        compressionFound = true;
                        sb.Append("PAGE");
                        break;
                    case DataCompression.Row:
                        compressionFound = true;
                        sb.Append("ROW");
                        break;
                    case DataCompression.Columnstore:
                        compressionFound = true;
                        sb.Append("COLUMNSTORE");
                        break;
                    case DataCompression.ColumnstoreArchive:
                        compressionFound = true;
                        sb.Append("COLUMNSTORE_ARCHIVE");
                        break;
                    default:
                        // A compression value outside the five handled cases stops rendering with
                        // an exception, not a blank cell.
                        throw new ArgumentOutOfRangeException();
                }
                // The partition number suffix appears only when there is more than one partition,
                // so a single-partition index shows a bare setting.
                if (dataCompressionPartitions.Count > 1)
                {
                    sb.Append(" ON PARTITIONS (");
                    sb.Append(keyValuePair.Key);
                    sb.Append(")");
                }
            }
            // Per-partition NONE text is thrown away unless at least one partition is actually
            // compressed.
            if (!compressionFound)
            {
                return "NONE";
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes one row per column that is not hidden, in the order of the Fields collection.
        /// </summary>
        protected void AddColumns()
        {
            BeginSection(Sections.Columns);
            BeginTable();
            if (m_ViewTable != null)
            {
                foreach (var field in m_ViewTable.Fields.Where(x => !x.Hidden))
                {
                    BeginRow();
                    Add(Prop.Key, SetupIcon(m_ViewTable, field));
                    Add(Prop.Name, GetFieldName(field));
                    Add(Prop.Datatype, GetFieldType(field));
                    Add(Prop.Persisted, field.Persisted);
                    Add(Prop.IsComputed, field.Computed);
                    // The collation cell is filled only when it differs from the shared default.
                    // When the columns are mixed and DefaultCollation is null, every column with a
                    // collation shows it.
                    Add(Prop.Collation, field.Collation != DefaultCollation ? field.Collation : null);
                    Add(Prop.MaxLength, GetMaxLength(field));
                    // Nullability is shown only for tables; views pass null instead.
                    Add(Prop.AllowNulls, m_ViewTable is Table ? Bool(field.AllowNulls) : null);
                    Add(Prop.FullTextIndexed, field.IsIncludedInFullTextIndex);
                    Add(Prop.FullTextLanguage, field.FullTextLanguage);
                    // Identity text reads "seed - increment", for example "1 - 1".
                    Add(Prop.Identity, field.Identity ? GetIdentity(field) : null);
                    // The replication flag is the inverse of NotForReplication.
                    Add(Prop.IdentityReplication, !field.NotForReplication);
                    Add(Prop.Default, field.DefaultText);
                    Add(Prop.Rule, LinkToSQLCompareObjectName(field.Rule));
                    Add(Prop.DefaultDefault, LinkToSQLCompareObjectName(field.Default));
                    Add(Prop.Sparse, field.Sparse);
                    Add(Prop.Description, GetFieldDescription(field));
                    EndRow();
                }
            }
            EndTable();
            EndSection();
        }

        protected string GetFieldName(IField field)
        {
            // Graph columns (node or edge tables) are shown by their pseudo or qualified name, not
            // the plain column name.
            if (field.GraphType != GraphType.None)
            {
                return field.PseudoNameOrQualifiedName;
            }
            return field.Name;
        }

        /// <summary>
        /// Adds a row for each computed column in the table
        /// </summary>
        protected void AddComputedColumnDefinitions()
        {
            BeginSection(Sections.ComputedColumns);
            BeginTable();

            if (m_ViewTable != null)
            {
                // Unlike AddColumns, this does not filter out hidden columns; every computed
                // column gets a row.
                foreach (var computed in m_ViewTable.Fields.Where(f => f.Computed).ToList())
                {
                    BeginRow();
                    Add(Prop.Name, computed.Name);
                    Add(Prop.ComputedText, computed.ComputedText);
                    EndRow();
                }
            }

            EndTable();
            EndSection();
        }

        protected abstract Content GetFieldDescription(IField field);

        /// <summary>
        /// Set up the icons that appear next to the column names. That is: PK, FK, indexes, identities and computed columns
        /// Note that FK are currently missing due to an existing limitation of SQLCompare.Engine (which we can't fix)
        /// </summary>
        private Content SetupIcon(ViewTableSuperClass item, IField field)
        {
            ContentBuilder cb = new ContentBuilder();
            // Any index whose Fields indexer returns a column of this name counts as touching the
            // column.
            var keys = item.Indexes.Where(index => index.Fields[field.Name] != null).ToList();
            List<Index> addedKeys = new List<Index>();
            foreach (var key in keys)
            {
                // Only clustered or primary key indexes produce a specific icon. The rest come
                // back empty and fall to the generic icon below.
                Content image = GetIconForKey(key);
                if (!image.IsEmpty())
                {
                    cb.Add(image);
                    addedKeys.Add(key);
                }
            }

            // What remains are indexes with no specific icon. For example, a column in a clustered
            // primary key and two other indexes gets one clustered-PK icon, then one generic
            // Indexes icon whose text lists both names on separate lines, then "(2)".
            keys.RemoveAll(addedKeys.Contains);
            if (keys.Any()) // display remaining indexes in generic "indexes" icon
            {
                cb.Add(GetImageLink(Sections.Indexes, String.Join("\n", keys.Select(i => i.Name))));
                if (keys.Count > 1)
                    cb.Add(cb.Run(String.Format("({0})", keys.Count)));
            }

            // Subclasses can append further icons after the key icons; the base version adds
            // nothing.
            AdditionalIcons(cb, field, item);

            return cb.ToContent();
        }

        protected abstract Content GetIndexDescription(Index index);

        /// <summary>
        /// Hook for subclass icons; intentionally empty here.
        /// </summary>
        protected virtual void AdditionalIcons(ContentBuilder cb, IField field, ViewTableSuperClass vt)
        {
        }

        /// <summary>
        /// Returns a byte size for the Max Length column. nvarchar(50) gives 100, while -1 (max)
        /// stays -1 because doubling applies only to non-negative sizes. Text, ntext, image and xml
        /// always give -1. Other types return DefinedSize unchanged.
        /// </summary>
        private static int GetBaseTypeSizeInBytes(IField field)
        {
            // varchar(x) and others tell you how many characters you have, 
            // not how many bytes are occupied, so they need to be multiplied
            int definedSize = field.DefinedSize;
            var sqlType = GetBaseSqlType(field);
            switch (sqlType)
            {
                case SqlType.NChar:
                case SqlType.NVarChar:
                    if (definedSize >= 0)
                        definedSize *= 2;
                    break;
                case SqlType.Image:
                case SqlType.NText:
                case SqlType.Text:
                case SqlType.Xml:
                    definedSize = -1; // works out as max, because you can have binary / text of max size and thus we don't know its size
                    break;
            }
            return definedSize;
        }

        /// <summary>
        /// Resolves alias types to their underlying SqlType. sysname is mapped directly to
        /// NVarChar. Other custom types are looked up in the database's user-defined types. An
        /// unqualified name is first prefixed with the bracketed type schema, such as "[dbo].". If
        /// the lookup finds nothing, the result stays CustomType.
        /// </summary>
        private static SqlType GetBaseSqlType(IField field)
        {
            var t = field.SqlType;
            if (t == SqlType.CustomType)
            {
                if (Equals(field.TypeName, "sysname")) // make sysname return NVarChar type
                    return SqlType.NVarChar;

                var typeName = field.FullyQualifiedTypeName;
                if (!typeName.Contains("."))
                    typeName = "[" + field.TypeSchemaName + "]." + typeName;

                var udt = field.Database.UserDefinedTypes[typeName];
                if (udt != null)
                    t = udt.SqlType;
            }
            return t;
        }

        /// <summary>
        /// Size -1 gives "max" and a positive size gives invariant-culture digits. Zero or any
        /// other negative value gives an empty string.
        /// </summary>
        private static string GetMaxLength(IField field)
        {
            var result = string.Empty;
            var baseTypeSize = GetBaseTypeSizeInBytes(field);
            if (baseTypeSize == -1)
                result = "max";
            else if (baseTypeSize > 0)
                result = baseTypeSize.ToString(CultureInfo.InvariantCulture);
            return result;
        }

        private static string GetIdentity(IField field)
        {
            return string.Format("{0} - {1}", field.IdentitySeed, field.IdentityIncrement);
        }

        private Content GetFieldType(IField field)
        {
            // Filestream columns get " filestream" appended to the type content.
            Content content = GetFieldTypeBasic(field);
            if (field.Filestream)
            {
                content = Single(content, Run(" filestream"));
            }
            return content;
        }

        /// <summary>
        /// Builds the visible type text. Lengths use DefinedSize as stored, so nvarchar(50) shows
        /// "nvarchar(50)" even though Max Length shows 100.
        /// </summary>
        private Content GetFieldTypeBasic(IField field)
        {
            string typeName = field.TypeName;
            var t = field.SqlType;
            switch (t)
            {
                case SqlType.CustomType:
                case SqlType.CLRUserDefinedType:
                    // The comparison is case-insensitive through ToLower. Every other custom or
                    // CLR type becomes a link to its type page under its fully qualified name.
                    if (typeName.ToLower() != "hierarchyid" && typeName.ToLower() != "geometry" && typeName.ToLower() != "geography")
                    {
                        var fullyQualifiedTypeName = field.FullyQualifiedTypeName;
                        return LinkToType(fullyQualifiedTypeName, Run(fullyQualifiedTypeName));
                    }
                    // the above datatypes aren't user defined, but "built-in": just carry on as usual
                    break;
                case SqlType.NChar:
                case SqlType.NVarChar:
                case SqlType.Char:
                case SqlType.VarBinary:
                case SqlType.VarChar:
                    // DefinedSize -1 is how max lengths arrive, so varchar with -1 renders as
                    // "varchar(max)".
                    if (field.DefinedSize == -1)
                    {
                        typeName = typeName + String.Format(@"(max)");
                    }
                    else
                    {
                        typeName = typeName + String.Format(@"({0})", field.DefinedSize);
                    }
                    break;
                case SqlType.Binary:
                    if (field.DefinedSize == -1)
                    {
                        typeName = typeName + String.Format(@"(max)");
                    }
                    else
                    {
                        typeName = typeName + String.Format(@"({0})", field.DefinedSize);
                    }
                    break;
                case SqlType.Decimal:
                case SqlType.Numeric:
                    // Precision and scale are always shown, as in "decimal(18,2)".
                    typeName = typeName + String.Format(@"({0},{1})", field.Precision, field.Scale);
                    break;
                case SqlType.Time:
                case SqlType.DateTime2:
                case SqlType.DateTimeOffset:
                    // Scale 7 is left off, so datetime2 with scale 7 renders as plain "datetime2"
                    // and with scale 3 as "datetime2(3)".
                    if (field.Scale != 7)
                    {
                        typeName = typeName + String.Format(@"({0})", field.Scale);
                    }
                    break;
                case SqlType.Xml:
                    // Typed xml links to its schema collection and returns at once, so the column
                    // set suffix below applies only to untyped xml.
                    if (field.XmlSchemaCollection != null)
                    {
                        typeName = typeName + String.Format(@"({0})", field.XmlSchemaCollection.FullyQualifiedName);
                        return LinkToSQLCompareObject(field.XmlSchemaCollection, Run(typeName));
                    }
                    if (field.ColumnSet)
                    {
                        typeName = typeName + " column set";
                    }
                    break;
            }
            return Run(typeName);
        }

        protected void AddStatistics()
        {
            // This list holds only statistics, which are shown in the Statistics section.
            ExtractIndexes(Sections.Statistics, GetStatisticIndexes());
        }

        protected void AddIndexes()
        {
            // Statistics are excluded here and listed by AddStatistics, so each index appears in
            // exactly one of the two sections.
            List<Index> indexes = m_ViewTable != null
                ? m_ViewTable.Indexes.Where(index => !index.Statistics).ToList()
                : null;
            ExtractIndexes(Sections.Indexes, indexes);
        }

        protected void AddSpatialIndexes()
        {
            BeginSection(Sections.SpatialIndexes);
            BeginTable();

            if (m_ViewTable != null)
            {
                foreach (var index in m_ViewTable.Indexes)
                {
                    // The cast below relies on the Spatial flag meaning the object is a
                    // SpatialIndex.
                    if (!index.Spatial) continue;

                    BeginRow();
                    var spatialIndex = (SpatialIndex)index;
                    Add(Prop.Name, index.Name);
                    Add(Prop.TessalationScheme, GetTesselationScheme(spatialIndex.TesselationScheme));
                    Add(Prop.BoundingBox, GetBoundingBox(spatialIndex));
                    Add(Prop.Grids, GetGrids(spatialIndex));
                    Add(Prop.CellsPerObject, spatialIndex.CellsPerObject.ToString(CultureInfo.InvariantCulture));
                    EndRow();
                }
            }

            EndTable();
            EndSection();
        }

        private static string GetTesselationScheme(TesselationScheme scheme)
        {
            // Unlisted schemes fall back to the enum member's own name.
            switch (scheme)
            {
                case TesselationScheme.GeometryGrid:
                    return "GEOMETRY_GRID";
                case TesselationScheme.GeographyGrid:
                    return "GEOGRAPHY_GRID";
            }
            return Enum.GetName(typeof(TesselationScheme), scheme);
        }

        private static string GetBoundingBox(SpatialIndex index)
        {
            string bb = null;
            // Only geometry indexes have a bounding box; others return null.
            if (index.SpatialIndexType == SpatialIndexType.GEOMETRY)
            {
                bb = "xmin=" + index.BoundingBoxXMin + ", ymin=" + index.BoundingBoxYMin + ", xmax=" + index.BoundingBoxXMax + ", ymax=" + index.BoundingBoxYMax;
            }
            return bb;
        }

        private static string GetGrids(SpatialIndex index)
        {
            return "level_1=" + index.Level1Grid + ", level_2=" + index.Level2Grid + ", level_3=" + index.Level3Grid + ", level_4=" + index.Level4Grid;
        }

        protected void AddTriggers()
        {
            var table = m_ViewTable;
            BeginSection(Sections.Triggers);
            BeginTable();

            if (table != null)
            {
                foreach (var trigger in table.Triggers)
                {
                    BeginRow();
                    Add(Prop.Name, LinkToSQLCompareObjectName(trigger));
                    Add(Prop.ANSINulls, trigger.AnsiNullsOn);
                    Add(Prop.QuotedIdentifiers, trigger.QuotedIdentifierOn);
                    Add(Prop.Encrypted, trigger.Encrypted);
                    Add(Prop.On, GetTriggerOn(trigger));
                    // The owner cell is filled only when the trigger has an EXECUTE AS principal.
                    Add(Prop.Owner, trigger.ExecuteAs == null ? null : LinkToOwner(trigger.ExecuteAs.Name));
                    // CLR triggers also show their "Assembly.Class.Method" entry point, linked to
                    // the assembly.
                    if (trigger.CLRObject)
                    {
                        Add(Prop.Assembly, LinkToSQLCompareObject(trigger.Assembly, String.Format("{0}.{1}.{2}", trigger.Assembly.Name, trigger.AssemblyClass, trigger.AssemblyMethod)));
                    }
                    Add(Prop.Disabled, trigger.IsDisabled);
                    Add(Prop.NotForReplication, trigger.NotForReplication);
                    Add(Prop.Description, GetTriggerDescription(trigger));
                    EndRow();
                }
            }

            EndTable();
            EndSection();
        }

        protected abstract Content GetTriggerDescription(Trigger trigger);

        /// <summary>
        /// Convenience overload that uses the held object's fully qualified name.
        /// </summary>
        protected void GetCreatedAndModified(out string created, out string updated)
        {
            GetCreatedAndModified(out created, out updated, m_ViewTable.FullyQualifiedName);
        }

        /// <summary>
        /// Both outputs start as empty strings and stay so when the executor returns no
        /// information. Times are formatted as long time then long date in the current culture.
        /// </summary>
        protected void GetCreatedAndModified(out string created, out string updated, string fullyQualifiedName)
        {
            created = "";
            updated = "";
            TableInfo info = Render.Project.SQLQueryExecutor.GetViewTableInformation(Project, Node.DatabaseName, fullyQualifiedName);
            if (info != null)
            {
                created = info.Create.ToLongTimeString() + " " + info.Create.ToLongDateString();
                // Zero ticks means no modification time was recorded, so "updated" stays empty.
                if (info.Modify.Ticks != 0)
                {
                    updated = info.Modify.ToLongTimeString() + " " + info.Modify.ToLongDateString();
                }
            }
        }

        /// <summary>
        /// Builds the icon text "Name: " followed by the first column's fully qualified name, then
        /// each further column's plain name after a backslash. For example, index PK_T on A and B
        /// gives "PK_T: &lt;qualified A&gt;\B".
        /// </summary>
        private static string GetIndexNameForIcon(Index index)
        {
            string indexName = index.Name + ": ";
            bool first = true;
            foreach (var field in index.Fields)
            {
                if (first)
                {
                    indexName += field.FullyQualifiedName;
                }
                else
                {
                    indexName += "\\";
                    indexName += field.Name;
                }
                first = false;
            }
            return indexName;
        }

        /// <summary>
        /// Only relational indexes can get a specific section. A clustered primary key maps to
        /// ClusterPrimaryKey, a clustered non-key to ClusterKey, and a nonclustered primary key to
        /// PrimaryKey. Anything else gives null.
        /// </summary>
        private static Section GetSectionForKey(Index index)
        {
            Section section = null;
            var relationalIndex = index as RelationalIndex;
            if (relationalIndex != null)
            {
                if (relationalIndex.Clustered)
                {
                    section = relationalIndex.PrimaryKey ? Sections.ClusterPrimaryKey : Sections.ClusterKey;
                }
                else if (relationalIndex.PrimaryKey)
                {
                    section = Sections.PrimaryKey;
                }
            }
            return section;
        }

        private Content GetIconForKey(Index index)
        {
            string indexName = GetIndexNameForIcon(index);
            Section section = GetSectionForKey(index);
            if (section != null)
            {
                return GetImageLink(section, indexName);
            }
            // An empty result tells SetupIcon to fold this index into the generic icon.
            return Empty();
        }

        /// <summary>
        /// Orders relational indexes before non-relational ones. Among relational ones, primary
        /// keys come first, then unique indexes, then the rest. Ties are broken by ordinal name, so
        /// a primary key named "Z" still precedes a unique index named "A".
        /// </summary>
        private static int SortSQLCompareIndexes(Index x, Index y)
        {
            var indexX = x as RelationalIndex;
            var indexY = y as RelationalIndex;
            if (indexX != null && indexY != null)
            {
                if (indexX.PrimaryKey != indexY.PrimaryKey)
                {
                    if (!indexX.PrimaryKey)
                    {
                        return 1;
                    }
                    return -1;
                }
                if (indexX.Unique != indexY.Unique)
                {
                    if (!indexX.Unique)
                    {
                        return 1;
                    }
                    return -1;
                }
            }
            else
            {
                if (indexX != null)
                {
                    return -1;
                }
                if (indexY != null)
                {
                    return 1;
                }
            }
            return String.Compare(x.Name, y.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Xml and spatial are mutually exclusive, with xml winning. Columnstore is added on top,
        /// giving for example "xml,Columnstore". With no flags the result is an empty string.
        /// </summary>
        private static string GetIndexType(Index index)
        {
            var indexTypes = new List<string>();
            if (index.Xml)
            {
                indexTypes.Add("xml");
            }
            else if (index.Spatial)
            {
                indexTypes.Add("spatial");
            }
            if (index.IsColumnstore)
            {
                indexTypes.Add("Columnstore");
            }
            return String.Join(",", indexTypes.ToArray());
        }

        /// <summary>
        /// Non-xml indexes reach here as null through the as-cast and get no XML type.
        /// </summary>
        private static string GetXmlType(ZalriLio.SQLCompare.Engine.Model.XmlIndexes.XmlIndex index)
        {
            if (index == null)
            {
                return null;
            }
            return index.XmlIndexType.ToString();
        }

        private static string GetTriggerOn(Trigger trigger)
        {
            return GetTriggerOn(trigger.InsteadOf, trigger.After, trigger.Delete, trigger.Insert, trigger.Update);
        }

        /// <summary>
        /// Builds the trigger timing text, for example "After Insert Update" for an AFTER trigger
        /// on insert and update. Any trigger that is not INSTEAD OF is labelled "After".
        /// </summary>
        private static string GetTriggerOn(bool insteadOf, bool after, bool delete, bool insert, bool update)
        {
            string run;
            if (insteadOf)
            {
                run = "Instead Of";
            }
            else
            {
                run = "After";
            }
            if (delete)
            {
                run += " Delete";
            }
            if (insert)
            {
                run += " Insert";
            }
            if (update)
            {
                run += " Update";
            }
            run = run.Trim();
            return run;
        }

        /// <summary>
        /// Finds a collation shared by every column that has one. Leading columns without a
        /// collation are skipped because the candidate is reassigned while empty. Later columns
        /// without a collation are ignored. For example, [none, Latin1, Latin1] gives Latin1, while
        /// [Latin1, French] gives null.
        /// </summary>
        private void WorkOutDefaultCollation()
        {
            m_DefaultCollation = null;
            if (m_ViewTable == null)
            {
                return;
            }
            foreach (var field in m_ViewTable.Fields)
            {
                if (String.IsNullOrEmpty(m_DefaultCollation))
                {
                    m_DefaultCollation = field.Collation;
                    continue;
                }
                if (!String.IsNullOrEmpty(field.Collation) && field.Collation != m_DefaultCollation)
                {
                    m_DefaultCollation = null;
                    break;
                }
            }
        }

        // ReSharper disable once ReturnTypeCanBeEnumerable.Local
        private List<Index> GetStatisticIndexes()
        {
            if (m_ViewTable == null)
            {
                return null;
            }
            return m_ViewTable.Indexes.Where(index => index.Statistics).ToList();
        }

        /// <summary>
        /// Wraps the section's icon in a link to that section's tag. The icon text is "&lt;section
        /// title&gt; &lt;name&gt;".
        /// </summary>
        protected Content GetImageLink(Section section, string name)
        {
            return Content.New(LinkToSectionTag(section), GetImage(section, name));
        }

        /// <summary>
        /// Lets callers choose between a linked and a plain icon.
        /// </summary>
        protected Content GetImage(Section section, string name, bool makeIconLink)
        {
            return makeIconLink ? GetImageLink(section, name) : GetImage(section, name);
        }

        private Content GetImage(Section section, string name)
        {
            return Image(section.ImageName, String.Format("{0} {1}", section.Title, name));
        }

        /// <summary>
        /// Sorts the passed list in place with SortSQLCompareIndexes before writing rows.
        /// </summary>
        private void ExtractIndexes(Section section, List<Index> indexes)
        {
            BeginSection(section);
            BeginTable();

            if (indexes != null)
            {
                indexes.Sort(SortSQLCompareIndexes);

                foreach (var index in indexes)
                {
                    BeginRow();
                    Add(Prop.Key, GetIconForKey(index));
                    Add(Prop.Name, LinkToSQLCompareObjectName(index));
                    Add(Prop.KeyColumns, ConcatenateFields(index.Fields.Where(x => !x.Included)));
                    Add(Prop.IncludedColumns, ConcatenateFields(index.Fields.Where(x => x.Included)));
                    Add(Prop.Type, GetIndexType(index));
                    var relationalIndex = index as RelationalIndex;
                    if (relationalIndex != null)
                    {
                        // Uniqueness, filter and compression apply only to relational indexes, so
                        // other kinds leave these cells out.
                        Add(Prop.Unique, relationalIndex.Unique);
                        Add(Prop.Filtered, !String.IsNullOrEmpty(relationalIndex.Filter));
                        Add(Prop.Compression, GetDataCompressionString(relationalIndex.DataCompressionPartitions));
                    }
                    Add(Prop.PageLocks, index.AllowPageLocks);
                    Add(Prop.RowLocks, index.AllowRowLocks);
                    Add(Prop.NoRecompute, index.NoRecompute);
                    Add(Prop.FillFactor, index.FillFactor);
                    // The file group or partition scheme is linked as a partition scheme object.
                    Add(Prop.FileGroup, LinkToSQLCompareObject(index.FileGroupOrPartitionScheme, SQLDocObjectType.PartitionScheme));
                    Add(Prop.Partitioned, GetPartitioned(index));
                    Add(Prop.XMLType, GetXmlType(index as ZalriLio.SQLCompare.Engine.Model.XmlIndexes.XmlIndex));
                    // Statistics get no description, so GetIndexDescription is called only for
                    // real indexes.
                    Add(Prop.Description, index.Statistics ? null : GetIndexDescription(index));
                    EndRow();
                }
            }

            EndTable();
            EndSection();
        }

        /// <summary>
        /// Null when the index is not partitioned. A relational index with a known partitioning
        /// column shows that column's name, and an xml index shows its first field's name. Any
        /// other partitioned index shows true.
        /// </summary>
        Content GetPartitioned(Index index)
        {
            Content partitioned = null;

            if (index.IsPartitioned)
            {
                var relationalIndex = index as RelationalIndex;
                if (relationalIndex != null && relationalIndex.PartitionedField != null)
                {
                    partitioned = Run(relationalIndex.PartitionedField.Name);
                }
                else
                {
                    if (index.Xml)
                    {
                        partitioned = Run(index.Fields[0].Name);
                    }
                    else
                    {
                        partitioned = Bool(true);
                    }
                }
            }
            return partitioned;
        }
    }
}
