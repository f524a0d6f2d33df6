/*
 * Load progress stages, each with partial and complete states: loading objects, standard
 * resolution, then parsed resolution.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public enum DependencyLoadStatus
    {
        NotLoaded,
        SomeObjectsLoaded,
        AllObjectsLoaded,
        SomeStandardDependenciesResolved,
        AllStandardDependenciesResolved,
        SomeParsedDependenciesResolved,
        AllParsedDependenciesResolved
    }
}
