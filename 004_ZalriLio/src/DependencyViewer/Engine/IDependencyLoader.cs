using System;
using System.IO;
using ZalriLio.Legacy.ProgressTasks;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Loading runs in stages: LoadObjects, then ResolveStandardDependencies, then
    /// ResolveParsedDependencies. LoadStatus records how far loading has got.
    /// </summary>
    public interface IDependencyLoader : IDisposable
    {
        /// <summary>
        /// Returns the overall load state of this object.
        /// </summary>
        DependencyLoadStatus LoadStatus { get; }
        /// <summary>
        /// Each stage raises Started, then either Finished or Failed.
        /// </summary>
        event EventHandler ObjectLoadingStarted;
        event EventHandler ObjectLoadingFinished;
        event ErrorEventHandler ObjectLoadingFailed;
        event EventHandler StandardResolutionStarted;
        event EventHandler StandardResolutionFinished;
        event ErrorEventHandler StandardResolutionFailed;
        event EventHandler ParsedResolutionStarted;
        event EventHandler ParsedResolutionFinished;
        event ErrorEventHandler ParsedResolutionFailed;
        event StatusEventHandler Status;

        void LoadObjects(LoadBehaviour behaviour);
        void ResolveStandardDependencies(LoadBehaviour behaviour);
        void ResolveParsedDependencies(LoadBehaviour behaviour);

        /// <summary>
        /// Clears down all existing dependencies and triggers their being re-resolved. 
        /// Useful when new objects have been loaded subsequently to the resolution.
        /// </summary>
        void ClearDependencies();
        
        /// <summary>
        /// Writes the loaded state to a stream.
        /// </summary>
        void Save(Stream target);
        void Save(string filename, bool forceOverwrite);
    }
}
