/*
 * Dependency direction, incoming or outgoing; Unresolved uses minus one.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public enum DependencyType
    {
        Unresolved = -1,
        Incoming = 0,
        Outgoing = 1
    }
}
