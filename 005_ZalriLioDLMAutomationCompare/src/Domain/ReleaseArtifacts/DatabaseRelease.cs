/*
 * Captures the outcome of comparing a source scripts folder with a target: the update SQL, an HTML
 * report and warnings, plus the filter, options and flags that produced them. The class is marked
 * serializable, and everything is set once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts
{
    [Serializable]
    public class DatabaseRelease : IReleaseArtifact
    {
        public DatabaseRelease(ScriptsFolder target, ScriptsFolder source, 
            string updateSql, 
            string reportHtml, 
            IEnumerable<Warning> warnings, 
            Filter filter, 
            Options options, 
            bool includeStaticData, 
            bool ignoreAdditional, 
            bool ignoreParserErrors)
        {
            Guard.ArgumentNotNull(target, nameof (Target));
            Guard.ArgumentNotNull(source, nameof (Source));
            Guard.ArgumentNotNull(updateSql, nameof (updateSql));
            Guard.ArgumentNotNull(reportHtml, nameof (reportHtml));
            Guard.ArgumentNotNull(warnings, nameof (warnings));
            Guard.ArgumentNotNull(options, nameof(options));

            Target = target;
            Source = source;
            UpdateSql = updateSql;
            ReportHtml = reportHtml;
            // Filter is the only reference argument that isn't checked, so it may be null.
            Filter = filter;
            // The warnings are copied into a new list, so later changes to the caller's sequence
            // do not show here.
            _warnings = warnings.ToList();
            Options = options;
            StaticDataIncluded = includeStaticData;
            IgnoreAdditional = ignoreAdditional;
            IgnoreParserErrors = ignoreParserErrors;
        }

        public ScriptsFolder Target { get; }
        
        public ScriptsFolder Source { get; }

        public string UpdateSql { get; }

        public string ReportHtml { get; }
        
        /// <summary>
        /// Hands out a read-only wrapper over the private list, so callers can't add or remove
        /// warnings.
        /// </summary>
        public IEnumerable<Warning> Warnings => _warnings.AsReadOnly();

        public Filter Filter { get; }
        
        public Options Options { get; }

        public bool StaticDataIncluded { get; }
        
        public bool IgnoreAdditional { get; }

        public bool IgnoreParserErrors { get; }
        
        private readonly List<Warning> _warnings; 
    }
}
