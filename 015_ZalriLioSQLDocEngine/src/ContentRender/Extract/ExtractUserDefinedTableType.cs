/*
 * Documents a user-defined table type by running the table extractor over the type's underlying
 * table. It limits the output to the column and check-constraint sections and gives every check
 * constraint an empty description.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    class ExtractUserDefinedTableType : ExtractTable
    {
        /// <summary>
        /// The base table extractor receives the table from GetTypeTable. That table is null when
        /// the node does not hold a UserDefinedType.
        /// </summary>
        public ExtractUserDefinedTableType(RenderContext render, ObjectNode node)
            : base(render, node, GetTypeTable(node))
        {
        }

        public override ExtendedProperties ExtendedProperties
        {
            // Extended properties come from the node item only when it is a SchemaObject;
            // otherwise this returns null.
            get { return Item is SchemaObject ? ((SchemaObject) Item).ExtendedProperties : null; }
        }

        public override void ExtractExtraSummaryTableProperties()
        {
            //props not available;
        }

        public override void ExtractExtraSections()
        {
            //User Defined Table Types do not have Indexes, Triggers etc.
            //they only have Columns and Check Constraints
            AddColumns();
            AddCheckConstraint();
        }

        protected override Content GetCheckConstraintDescription(CheckConstraint checkConstraint)
        {
            return Empty();
        }

        private static Table GetTypeTable(ObjectNode node)
        {
            var tableType = (node.SqlCompareObject as UserDefinedType);
            // The null result for a non-UserDefinedType node is passed straight to the base
            // constructor.
            return (tableType == null) ? null : tableType.TypeTable;
        }
    }
}
