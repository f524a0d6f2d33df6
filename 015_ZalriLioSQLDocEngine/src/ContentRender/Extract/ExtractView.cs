/*
 * Documents a view: its collation, ANSI_NULLS and QUOTED_IDENTIFIER settings, encryption, schema
 * binding, and created and updated times. It then adds sections for columns, indexes, statistics,
 * spatial indexes and triggers. Descriptions for fields and triggers are looked up by child object
 * type and name, while index descriptions are found from the index object itself.
 */
using System;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Index = ZalriLio.SQLCompare.Engine.Index;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractView : ExtractViewTableBase, IHasPermissions
    {
        private readonly View m_View;

        public ExtractView(RenderContext render, ObjectNode node)
            : base(render, node)
        {
            // A null item leaves m_View null, and ExtractProperties then lists the property names
            // without values.
            m_View = (View) Item;
        }

        #region IExtractor Members

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractExtraSummaryTableProperties()
        {
           //nothing to do in this case
        }
        
        public override void ExtractProperties()
        {
            if (m_View != null)
            {
                // The collation shown is DefaultCollation, not a value read from the view object.
                Add(Prop.Collation, DefaultCollation);
                Add(Prop.ANSINulls, m_View.AnsiNullsOn);
                Add(Prop.QuotedIdentifiers, m_View.QuotedIdentifierOn);
                Add(Prop.Encrypted, m_View.Encrypted);
                Add(Prop.SchemaBound, m_View.SchemaBound);
                
                string created, modified;
                // Both timestamps are filled by one call and must be set before either is added.
                GetCreatedAndModified(out created, out modified);
                Add(Prop.Created, created);
                Add(Prop.Updated, modified);
            }
            else
            {
                Add(Prop.Collation, Prop.ANSINulls, Prop.QuotedIdentifiers, Prop.Encrypted, Prop.SchemaBound, Prop.Created, Prop.Updated);
            }
        }

        public override void ExtractExtraSections()
        {
            // The sections are requested in this order, from columns through to triggers.
            AddColumns();
            AddIndexes();
            AddStatistics();
            AddSpatialIndexes();
            AddTriggers();
        }
        #endregion

        protected override Content GetFieldDescription(IField field)
        {
            return GetDescriptionForChild(SQLDocObjectType.Field, field.Name);
        }

        protected override Content GetIndexDescription(Index index)
        {
            // Index descriptions use the view-specific index type and receive the whole index, not
            // just its name.
            return GetDescriptionForIndex(SQLDocObjectType.Index_View, index);
        }

        protected override Content GetTriggerDescription(Trigger trigger)
        {
            // Trigger descriptions use the view-specific trigger type together with the trigger
            // name.
            return GetDescriptionForChild(SQLDocObjectType.Trigger_View, trigger.Name);
        }
    }
}
