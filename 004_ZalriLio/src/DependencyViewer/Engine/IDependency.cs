using System;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    public interface IDependency : 
        IEngineEntity, IXmlSpitter, IComparable<IDependency>, IComparable
    {
        /// <summary>
        /// Several DependencyFlags bits may be set together.
        /// </summary>
        DependencyFlags Flags { get; }

        DatabaseObjectName SourceName { get; }
        DatabaseObjectName TargetName { get; }
        bool HasSourceSysObjectID { get; }
        bool HasTargetSysObjectID { get; }
        int SourceSysObjectID { get; }
        int TargetSysObjectID { get; }

        bool IsSourceResolved { get; }
        bool IsTargetResolved { get; }

        /// <summary>
        /// Exactly one of the three resolution states is expected to hold: neither end, one end, or
        /// both ends resolved.
        /// </summary>
        bool IsCompletelyUnresolved { get; }
        bool IsPartiallyResolved { get; }
        bool IsFullyResolved { get; }


        /// <summary>
        /// Indicates whether the source and target references of the dependency are located
        /// within the same database as the dependency, (i.e. the object on the 
        /// other end of the dependency is in the same database as &#177;either end of this 
        /// dependency). If either end of the dependency is unresolved, this
        /// value will always be false.
        /// </summary>
        bool IsInternalDependency { get; }
        /// <summary>
        /// Indicates whether the dependency spans objects on different databases.
        /// If either end of the dependency is unresolved, this
        /// value will always be false.
        /// </summary>
        bool IsInterDatabaseDependency { get; }
        /// <summary>
        /// Indicates whether the dependency spans objects on different servers.
        /// If either end of the dependency is unresolved, this
        /// value will always be false.
        /// </summary>
        bool IsInterServerDependency { get; }        
        bool HasSourceDependencyViewerID { get; }
        long SourceDependencyViewerID { get; }
        bool HasTargetDependencyViewerID { get; }
        long TargetDependencyViewerID { get; }
        
        /// <summary>
        /// Either end may be an UnresolvedDatabaseObject until resolution replaces it.
        /// </summary>
        IDatabaseObjectWrapper Source { get; }
        IDatabaseObjectWrapper Target { get; }

        /// <summary>
        /// Raised when the unresolved end is replaced by a loaded object.
        /// </summary>
        event EventHandler SourceResolved;
        event EventHandler TargetResolved;
    }
}
