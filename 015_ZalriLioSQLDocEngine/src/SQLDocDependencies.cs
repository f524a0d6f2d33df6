using System.Collections.Generic;
using ZalriLio.DependencyViewer.Engine;

namespace ZalriLio.SQLDoc.Engine
{
    /// <summary>
    /// The objects at the other end of an object's dependencies: those in the project's databases,
    /// and the external references to anything else.
    /// </summary>
    internal class SQLDocDependencies
    {
        public readonly List<IDatabaseObjectWrapper> Objects = new List<IDatabaseObjectWrapper>();
        public readonly List<IDatabaseObjectWrapper> ExternalReferences = new List<IDatabaseObjectWrapper>();
    }
}
