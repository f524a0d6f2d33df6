/*
 * Carries the result of a sync run as the update SQL text plus its warnings; both must be
 * non-null, and the warnings are copied once into a private list that readers see only through a
 * read-only wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Domain
{
    [Serializable]
    public class DatabaseSyncResult
    {
        private readonly string _updateSql;
        private readonly List<Warning> _warnings;

        public DatabaseSyncResult(string updateSql, IEnumerable<Warning> warnings)
        {
            Guard.ArgumentNotNull(updateSql, "updateSql");
            Guard.ArgumentNotNull(warnings, "warnings");
            _updateSql = updateSql;
            _warnings = warnings.ToList();
        }

        public string UpdateSql
        {
            get { return _updateSql; }
        }

        public IEnumerable<Warning> Warnings
        {
            get { return _warnings.AsReadOnly(); }
        }
    }
}
