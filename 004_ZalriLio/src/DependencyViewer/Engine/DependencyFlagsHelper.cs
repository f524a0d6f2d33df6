using System.ComponentModel;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Helper class for reading dependency flags from integers that are passed to DependencyViewer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]    
    public class DependencyFlagsHelper
    {
        // Can't instantiate these
        private DependencyFlagsHelper() 
        {
        }

        /// <summary>
        /// Evaluates whether the dependency in question exists in sysdepends
        /// </summary>
        public static bool ExistsInSysDepends(DependencyFlags flags)
        {
            // Each helper tests one bit by masking; a flag is reported only when all of its bits
            // are set in the value, so a combined value such as found by parser plus exists in
            // sysdepends answers true to both checks.
            return ((int)DependencyFlags.ExistsInSysDepends & (int)flags) == (int)DependencyFlags.ExistsInSysDepends;
        }

        /// <summary>
        /// Evaluates whether the dependency in question exists in other system tables
        /// </summary>
        public static bool ExistsInOtherSystemTable(DependencyFlags flags)
        {
            return ((int)DependencyFlags.ExistsInOtherSystemTable & (int)flags) == (int)DependencyFlags.ExistsInOtherSystemTable;
        }

        /// <summary>
        /// Evaluates whether the dependency was found while parsing
        /// </summary>
        public static bool FoundByParser(DependencyFlags flags)
        {
            return ((int)DependencyFlags.FoundByParser & (int)flags) == (int)DependencyFlags.FoundByParser;
        }

        /// <summary>
        /// Evaluates whether the dependency appears duplicated in sysdepends
        /// </summary>
        public static bool AppearsDuplicatedInSysDepends(DependencyFlags flags)
        {
            return ((int)DependencyFlags.AppearsDuplicatedInSysDepends & (int)flags) == (int)DependencyFlags.AppearsDuplicatedInSysDepends;
        }

        /// <summary>
        /// Evaluates whether the dependency appears to refer to this copy of the database
        /// </summary>
        public static bool IsInternalDependency(DependencyFlags flags)
        {
            // The internal, other-database and other-server checks are independent bit tests;
            // nothing here prevents more than one of them from being true at once.
            return ((int)DependencyFlags.IsInternalDependency & (int)flags) == (int)DependencyFlags.IsInternalDependency;
        }

        /// <summary>
        /// Evaluates whether the dependency appears to refer to a different database on this server
        /// </summary>
        public static bool IsInterDatabaseDependency(DependencyFlags flags)
        {
            return ((int)DependencyFlags.IsInterDatabaseDependency & (int)flags) == (int)DependencyFlags.IsInterDatabaseDependency;
        }

        /// <summary>
        /// Evaluates whether the dependency appears to refer to a different server
        /// </summary>
        public static bool IsInterServerDependency(DependencyFlags flags)
        {
            return ((int)DependencyFlags.IsInterServerDependency & (int)flags) == (int)DependencyFlags.IsInterServerDependency;
        }
    }
}
