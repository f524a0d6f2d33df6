// Stand-in for the comparison engine's Field (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class Field : ScriptableDatabaseObject, IField
    {
        public Field(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public string TypeName { get; set; }
        public string TypeSchemaName { get; set; }
        public SqlType SqlType { get; set; }
        public Rule Rule { get; set; }
        public Default Default { get; set; }

        public bool AllowNulls { get; set; }
        public bool Sparse { get; set; }
        public bool Persisted { get; set; }
        public bool NotForReplication { get; set; }
        public bool IsIncludedInFullTextIndex { get; set; }
        public string FullTextLanguage { get; set; }
        public string ComputedText { get; set; }
        public string DefaultText { get; set; }
        public string Collation { get; set; }
        public string FullyQualifiedTypeName { get; set; }
        public string PseudoNameOrQualifiedName { get; set; }
        public bool Computed { get; set; }
        public bool Hidden { get; set; }
        public bool ColumnSet { get; set; }
        public bool Filestream { get; set; }
        public bool Identity { get; set; }
        public int DefinedSize { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public Model.DatabaseObjects.TablesViews.Enums.GraphType GraphType { get; set; }
        public decimal IdentityIncrement { get; set; }
        public decimal IdentitySeed { get; set; }
        public XmlSchemaCollection XmlSchemaCollection { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Field; } }
    }
}
