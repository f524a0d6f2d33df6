namespace ZalriLio.DependencyViewer.Engine
{
    public enum DependencyViewerObjectType
    {
        /// <summary>
        /// Unknown (-1) and None (0) are separate states; types run from 1 to 37.
        /// </summary>
        Unknown = -1,           // Type is yet unknown
        // ReSharper disable InconsistentNaming
        None = 0,               // No type; used when the object hasn't 
                                //   yet been categorized.
        Table = 1,              // tables
        StoredProcedure = 2,    // stored procedures
        View = 3,               // views
        Default = 4,            // defaults
        FullTextCatalog = 5,    // fulltext catalogs
        Function = 6,           // functions
        Role = 7,               // roles
        Rule = 8,               // rules
        User = 9,               // users
        UserDefinedType = 10,   // user-defined types (in essence, programmatically enforced constraints for table columns)
        Trigger = 11,           // Triggers on DML statements
        DdlTrigger = 12,        // Triggers on database events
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
        ForeignKey = 31,
        FileGroup = 32,
        CheckConstraint = 33,
        Permission = 34,
        FullTextStoplist = 35,
        Sequence = 36,
        SearchPropertyList = 37,
        // ReSharper restore InconsistentNaming
    }
}
