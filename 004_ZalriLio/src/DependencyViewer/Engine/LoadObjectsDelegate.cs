/*
 * Matches the void(LoadBehaviour) signature of LoadObjects and both resolve methods.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    internal delegate void LoadObjectsDelegate(LoadBehaviour behaviour);
}
