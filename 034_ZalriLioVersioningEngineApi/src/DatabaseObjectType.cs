/*
 * Enumerates kinds of database object, from tables and procedures to keys, policies and data, with
 * None first. No values are assigned, so each member's number is its position counted from zero,
 * and inserting a member renumbers every member after it.
 */
namespace ZalriLio.Versioning.Engine.Api
{
    public enum DatabaseObjectType
    {
        None,
        Table,
        StoredProcedure,
        View,
        Default,
        FullTextCatalog,
        Function,
        Role,
        Rule,
        User,
        UserDefinedType,
        Trigger,
        DdlTrigger,
        Assembly,
        Synonym,
        XmlSchemaCollection,
        MessageType,
        Contract,
        Queue,
        Service,
        Route,
        EventNotification,
        PartitionScheme,
        PartitionFunction,
        Field,
        Index,
        Schema,
        ServiceBinding,
        Certificate,
        SymmetricKey,
        AsymmetricKey,
        CheckConstraint,
        FullTextStoplist,
        ExtendedProperty,
        Data,
        Sequence,
        SearchPropertyList,
        SecurityPolicy
    }
}
