/*
 * Delegate type for handlers receiving a source object and DatabaseEventArgs.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public delegate void DatabaseEventHandler(object source, DatabaseEventArgs args);
}
