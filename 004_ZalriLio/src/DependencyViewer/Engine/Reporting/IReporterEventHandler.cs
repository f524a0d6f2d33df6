/*
 * Delegate for ReportingObject events, raised before an object is reported.
 */
namespace ZalriLio.DependencyViewer.Engine.Reporting
{
    public delegate void ReporterEventHandler(object sender, ReporterEventArgs e);
}
