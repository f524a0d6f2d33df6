/*
 * Lets a handler set Cancel so the reported item is skipped.
 */
namespace ZalriLio.DependencyViewer.Engine.Reporting
{
    public interface IReporterEventCancelable
    {
        bool Cancel { get; set; }
    }
}
