// Stand-in for the comparison engine's base of model objects (ZalriLio.SQLCompare.Engine): name,
// owner, object id and definition of one object as registration read them.

namespace ZalriLio.SQLCompare.Engine
{
    public abstract class DatabaseObject : IDatabaseObject, ISysobjectIdentifiable, IIsSystemObject
    {
        protected DatabaseObject(Database database, string owner, string name)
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

        public bool Encrypted { get; set; }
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
