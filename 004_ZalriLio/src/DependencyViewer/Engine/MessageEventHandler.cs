/*
 * Delegate type for handlers receiving a source object and MessageEventArgs.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public delegate void MessageEventHandler(object source, MessageEventArgs args);
}
