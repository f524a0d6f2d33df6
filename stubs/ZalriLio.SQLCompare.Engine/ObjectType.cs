// Stand-in for the comparison engine's ObjectType (ZalriLio.SQLCompare.Engine): the kinds of
// schema object the model holds, numbered as the dependency viewer numbers its own types.

namespace ZalriLio.SQLCompare.Engine
{
    public enum ObjectType
    {
        None = 0,
        Table = 1,
        StoredProcedure = 2,
        View = 3,
        Default = 4,
        FullTextCatalog = 5,
        Function = 6,
        Role = 7,
        Rule = 8,
        User = 9,
        UserDefinedType = 10,
        Trigger = 11,
        DdlTrigger = 12,
        Assembly = 13,
        Synonym = 14,
        XmlSchemaCollection = 15,
        MessageType = 16,
        Contract = 17,
        Queue = 18,
        Service = 19,
        Route = 20,
        EventNotification = 21,
        PartitionScheme = 22,
        PartitionFunction = 23,
        Field = 24,
        Index = 25,
        Schema = 26,
        ServiceBinding = 27,
        Certificate = 28,
        SymmetricKey = 29,
        AsymmetricKey = 30,
        FullTextStoplist = 35,
        Sequence = 36,
        SearchPropertyList = 37,
    }
}
