// Stand-in for the comparison engine's MessageType (ZalriLio.SQLCompare.Engine): a model object; registration fills only what the dependency viewer reads.

namespace ZalriLio.SQLCompare.Engine
{
    public class MessageType : ScriptableDatabaseObject
    {
        public MessageType(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public XmlSchemaCollection XmlCollection { get; set; }

        public MessageTypeValidation Validation { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.MessageType; } }
    }
}
