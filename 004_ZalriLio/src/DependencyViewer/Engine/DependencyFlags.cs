using System;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Bit flags; a dependency may carry several sources at once, such as sysdepends together with
    /// the parser.
    /// </summary>
    [Flags]
    public enum DependencyFlags
    {
        /// <summary>
        /// The flags are in the default state.
        /// </summary>
        None                          = 0x00000000,

        /// <summary>
        /// The dependency was found in the sysdepends table.
        /// </summary>
        ExistsInSysDepends            = 0x00000001,

        /// <summary>
        /// The dependency could be found using some other system table,
        /// for example spPrimaryKeys.
        /// </summary>
        ExistsInOtherSystemTable      = 0x00000002,

        /// <summary>
        /// The dependency was identified through SQL Dependency Tracker's
        /// parsers, by running a regular expression over the definition of 
        /// the object.
        /// </summary>
        FoundByParser                 = 0x00000004,

        /// <summary>
        /// Indicates that the dependency has been given a warning, meaning
        /// that a dependency appears twice in the same sysdepends table.
        /// </summary>
        AppearsDuplicatedInSysDepends = 0x00000008,

        /// <summary>
        /// Indicates that the dependency spans objects in the same database.
        /// (If both the IsInterDatabaseReference and IsInterServerReference 
        /// flags are set, this flag MUST be unset.)
        /// </summary>
        IsInternalDependency          = 0x00000010,

        /// <summary>
        /// Indicates that the dependency spans objects on different databases.
        /// (If IsInterServerReference is set, this flag MUST be set.)
        /// </summary>
        IsInterDatabaseDependency     = 0x00000020,

        /// <summary>
        /// Indicates that the dependency spans objects on different servers.
        /// </summary>
        IsInterServerDependency       = 0x00000040,
    }
}
