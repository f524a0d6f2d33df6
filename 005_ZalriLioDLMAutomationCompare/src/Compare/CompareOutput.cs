/*
 * Carries the results of one schema comparison: update script text, report XML, parsed warnings,
 * report time and changed static-data table names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    public class CompareOutput
    {
        public string UpdateSql { get; }
        public XDocument ReportXml { get; }
        public IEnumerable<Warning> Warnings { get; }
        public DateTimeOffset ReportCreationTime { get; }
        public IEnumerable<string> ModifiedStaticDataTableNames { get; }

        /// <summary>
        /// Stores each value as given with no null checks, so Warnings may be a lazily evaluated
        /// sequence.
        /// </summary>
        public CompareOutput(string updateSql, XDocument reportXml, IEnumerable<Warning> warnings,
                             DateTimeOffset reportCreationTime, IEnumerable<string> modifiedStaticDataTableNames)
        {
            UpdateSql = updateSql;
            ReportXml = reportXml;
            Warnings = warnings;
            ReportCreationTime = reportCreationTime;
            ModifiedStaticDataTableNames = modifiedStaticDataTableNames;
        }
    }
}
