using System;
using System.IO;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// IUpdateable reperesents an object which can be updated with new information
    /// provided by other (database) objects. Classes implementing it are
    /// DependencyViewerEngine.Server and DependencyViewerEngine.Database.
    /// </summary>
    internal interface IUpdateable
    {
        /// <summary>
        /// Each update raises Started, then either Finished or Failed, with add, remove and modify
        /// notifications in between.
        /// </summary>
        event EventHandler UpdateStarted;
        event EventHandler UpdateFinished;
        event ErrorEventHandler UpdateFailed;
        event UpdateEventHandler ObjectsRemoved;
        event UpdateEventHandler ObjectsAdded;
        event UpdateEventHandler ObjectsModified;

        void UpdateDatabaseObjects(IAuthenticationTokenProvider provider);
    }
}
