/*
 * Event data for ReportingObject: the object about to be written plus a Cancel flag that
 * XmlReporter reads after raising.
 */
using System;

namespace ZalriLio.DependencyViewer.Engine.Reporting
{
    public class ReporterEventArgs : IReporterEventCancelable
    {
        private readonly object m_DatabaseObject;
        /// <summary>
        /// Starts false, so the object is reported unless a handler sets it.
        /// </summary>
        private bool m_Cancel;

        public ReporterEventArgs(object databaseObject)
        {
            m_DatabaseObject = databaseObject;
        }

        public Object DatabaseObject { get { return m_DatabaseObject; } }
        public bool Cancel { get { return m_Cancel; } set { m_Cancel = value; } }
    }
}
