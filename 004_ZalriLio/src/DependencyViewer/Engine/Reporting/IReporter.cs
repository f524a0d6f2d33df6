using System.IO;
using System.Xml;

namespace ZalriLio.DependencyViewer.Engine.Reporting
{
    /// <summary>
    /// Represents a report generator, an object that takes the data 
    /// in a Engine.DependencyViewerEngine object and outputs it to 
    /// a writer/textwriter, in the desired format.
    /// </summary>
    public interface IReporter
    {
        /// <summary>
        /// True if only selected objects should be included in the report, 
        /// false otherwise.
        /// </summary>
        bool IncludeOnlySelected { get; set; }

        /// <summary>
        /// Raised before each object is written; setting Cancel leaves that object out.
        /// </summary>
        event ReporterEventHandler ReportingObject;

        /// <summary>
        /// Creates a dependency report using the objects contained within engine and outputs
        /// it to the supplied XmlWriter object.
        /// </summary>
        /// <param name="engine">Engine.DependencyViewerEngine containing objects for which to report.</param>
        /// <param name="writer">XmlWriter to export the report to.</param>
        void Report(DependencyViewerEngine engine, XmlWriter writer);
        /// <summary>
        /// Creates a dependency report using the objects contained within engine and outputs
        /// it to the supplied TextWriter object.
        /// </summary>
        /// <param name="engine">Engine.DependencyViewerEngine containing objects for which to report.</param>
        /// <param name="writer">TextWriter to export the report to.</param>
        void Report(DependencyViewerEngine engine, TextWriter writer);
        /// <summary>
        /// Creates a dependency report using the objects contained within engine and outputs
        /// it to the supplied Stream object.
        /// </summary>
        /// <param name="engine">Engine.DependencyViewerEngine containing objects for which to report.</param>
        /// <param name="output">Stream to export the report to.</param>
        void Report(DependencyViewerEngine engine, Stream output);
        /// <summary>
        /// Creates a dependency report using the objects contained within engine and outputs
        /// it to the supplied file.
        /// </summary>
        /// <param name="engine">Engine.DependencyViewerEngine containing objects for which to report.</param>
        /// <param name="filename">String containing the name of the file to export the report to.</param>
        void Report(DependencyViewerEngine engine, string filename);
        /// <summary>
        /// Creates a dependency report using the objects contained within engine and returns
        /// it, as a string, to the caller.
        /// </summary>
        /// <param name="engine">Engine.DependencyViewerEngine containing objects for which to report.</param>
        /// <returns>Dependency report, as a String.</returns>
        string Report(DependencyViewerEngine engine);
    }
}
