// Stand-in for the comparison engine's XmlSchemaCollection (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine
{
    public class XmlSchemaCollection : SchemaObject
    {
        public XmlSchemaCollection(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public List<Field> DependentFields { get; } = new List<Field>();
        public List<Function> DependentFunctions { get; } = new List<Function>();
        public List<StoredProcedure> DependentStoredProcedures { get; } = new List<StoredProcedure>();

        public override ObjectType ObjectType { get { return ObjectType.XmlSchemaCollection; } }
    }
}
