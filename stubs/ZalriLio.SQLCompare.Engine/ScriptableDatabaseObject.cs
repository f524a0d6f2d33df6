// Stand-in for the comparison engine's base of model objects (ZalriLio.SQLCompare.Engine): name,
// owner, object id and definition of one object as registration read them.

namespace ZalriLio.SQLCompare.Engine
{
    public abstract class ScriptableDatabaseObject : IDatabaseObject, ISysobjectIdentifiable, IIsSystemObject
    {
        protected ScriptableDatabaseObject(Database database, string owner, string name)
        {
            Database = database;
            Owner = owner;
            Name = name;
        }

        public string Name { get; set; }
        public string Owner { get; set; }
        public Database Database { get; internal set; }
        public int SysobjectID { get; set; }
        public bool IsSystemObject { get; set; }

        public ExtendedProperties ExtendedProperties { get; } = new ExtendedProperties();
        public Permissions Permissions { get; } = new Permissions();
        public bool Encrypted { get; set; }
        public bool AnsiNullsOn { get; set; }
        public bool QuotedIdentifierOn { get; set; }
        public bool SchemaBound { get; set; }
        public bool IsDisabled { get; set; }
        public bool CLRObject { get; set; }
        public string AssemblyClass { get; set; }
        public string AssemblyMethod { get; set; }
        public User ExecuteAs { get; set; }
        public ClrAssembly Assembly { get; set; }

        /// <summary>The object's CREATE text, or null where the catalog holds none.</summary>
        public string Definition { get; set; }

        public abstract ObjectType ObjectType { get; }

        public virtual string FullyQualifiedName
        {
            get { return Owner == null ? "[" + Name + "]" : "[" + Owner + "].[" + Name + "]"; }
        }

        public override string ToString()
        {
            return FullyQualifiedName;
        }
    }
}
