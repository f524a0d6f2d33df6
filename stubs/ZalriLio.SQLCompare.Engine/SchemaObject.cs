// Stand-in for the comparison engine's SchemaObject (ZalriLio.SQLCompare.Engine): a model object
// that belongs to a schema.

namespace ZalriLio.SQLCompare.Engine
{
    public abstract class SchemaObject : ScriptableDatabaseObject
    {
        protected SchemaObject(Database database, string owner, string name) : base(database, owner, name)
        {
        }
    }
}
