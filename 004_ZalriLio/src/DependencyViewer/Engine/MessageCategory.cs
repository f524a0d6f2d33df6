using System;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Contains the available categories for messages logged in the 
    /// DependencyViewerEngine.
    /// </summary>
    [Flags]
    public enum MessageCategory
    {
        /// <summary>
        /// No category.
        /// </summary>
        None = 0x00000000,

        /// <summary>
        /// The category for general object loading tasks.
        /// </summary>
        ObjectLoading = 0x00000001,

        /// <summary>
        /// The category for standard reference dependency processing messages.
        /// </summary>
        StandardDependencyResolution = 0x00000002,

        /// <summary>
        /// The category for parsed reference dependency processing messages.
        /// </summary>
        ParsedDependencyResolution = 0x00000004,

        /// <summary>
        /// The category for DependencyDiagram refresh processing messages.
        /// </summary>
        DiagramRefresh = 0x00000008,

        /// <summary>
        /// The category for inter-database/server/scope resolution messages.
        /// </summary>
        ResolveExternalReferences = 0x00000010,
        
        /// <summary>
        /// Custom category, defined for reporting
        /// </summary>
        Custom1 = 0x10000000,
        /// <summary>
        /// Custom category, defined for reporting
        /// </summary>
        Custom2 = 0x20000000,
        /// <summary>
        /// Custom category, defined for reporting
        /// </summary>
        Custom3 = 0x40000000,

        /// <summary>
        /// All messages.
        /// </summary>
        All = 0x7FFFFFFF
    }
}
