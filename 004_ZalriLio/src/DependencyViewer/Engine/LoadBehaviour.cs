/*
 * Chooses which items LoadObjects and the resolve methods process.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public enum LoadBehaviour
    {
        NotLoadedOnly,
        ForceLoadAll,
        NotLoadedAndUnresolved
    }
}
