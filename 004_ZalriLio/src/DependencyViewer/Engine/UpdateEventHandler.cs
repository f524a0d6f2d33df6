/*
 * Delegate for IUpdateable's ObjectsAdded, ObjectsRemoved and ObjectsModified events.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public delegate void UpdateEventHandler(object source, UpdateEventArgs args);
}
