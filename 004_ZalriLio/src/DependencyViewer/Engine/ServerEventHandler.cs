/*
 * Delegate type for handlers receiving a source object and ServerEventArgs.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public delegate void ServerEventHandler(object source, ServerEventArgs args);
}
