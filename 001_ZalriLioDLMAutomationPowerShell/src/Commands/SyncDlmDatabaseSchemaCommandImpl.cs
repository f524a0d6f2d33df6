/*
 * Carries out Sync-DlmDatabaseSchema. It checks the raw Source value, turns it into a schema
 * source, then hands it to the synchronizer with the target and options. The synchronizer's result
 * is written to the pipeline. The work runs in Begin, so it happens once per invocation; none of
 * the parameters take pipeline input. Force overrides the warning threshold. The FUR properties
 * parse Source again through a separate object parser to describe what kind of input was given.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Shared.Domain;
using ZalriLio.DLMAutomation.Compare.Commands;
using ZalriLio.DLMAutomation.PowerShell.ParameterParsing;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class SyncDlmDatabaseSchemaCommandImpl : DlmAutomationCommandImpl<SyncDlmDatabaseSchemaCommand>
    {
        private readonly IDatabaseSchemaSynchronizer _databaseSchemaSynchronizer;
        private readonly ISchemaSourceParser _schemaSourceParser;
        /// <summary>
        /// Checks the raw Source before any parsing, in Begin.
        /// </summary>
        private readonly ZalrilioDatabaseProjectDefender _zalrilioDatabaseProjectDefender;
        /// <summary>
        /// Used only for the FUR description of Source and plays no part in the sync itself.
        /// </summary>
        private readonly IObjectParser _objectParser;

        public SyncDlmDatabaseSchemaCommandImpl(SyncDlmDatabaseSchemaCommand cmdlet,
                                                CmdletServices services,
                                                IDatabaseSchemaSynchronizer databaseSchemaSynchronizer,
                                                ISchemaSourceParser schemaSourceParser,
                                                ZalrilioDatabaseProjectDefender zalrilioDatabaseProjectDefender,
                                                IObjectParser objectParser)
            : base(cmdlet, services)
        {
            _databaseSchemaSynchronizer = databaseSchemaSynchronizer;
            _schemaSourceParser = schemaSourceParser;
            _zalrilioDatabaseProjectDefender = zalrilioDatabaseProjectDefender;
            _objectParser = objectParser;
        }

        protected override void Begin()
        {
            // Runs first, so an invalid Source is rejected before a schema source is built or the
            // target is touched.
            _zalrilioDatabaseProjectDefender.CheckIsValid(Cmdlet.Source);

            // "Source" is passed as the parameter name that the parser is given alongside the
            // value.
            var schemaSource = _schemaSourceParser.CreateSourceFromParameterValue(Cmdlet.Source, "Source");

            // Starts from the bound level, which is High unless the caller chose another.
            var maxLevel = Cmdlet.AbortOnWarningLevel;            
            // With Force the threshold becomes None. For example, -Force replaces the default High
            // with None before SyncSchema is called.
            if (Cmdlet.Force)
            {
                maxLevel = WarningSeverity.None;
            }

            var syncResult = _databaseSchemaSynchronizer.SyncSchema(
                schemaSource,
                Cmdlet.Target,
                Cmdlet.FilterPath,
                Cmdlet.SQLCompareOptions,
                Cmdlet.TransactionIsolationLevel,
                Cmdlet.IgnoreStaticData,
                Cmdlet.IgnoreAdditional,
                maxLevel,
                Cmdlet.QueryBatchTimeout,
                Cmdlet.IgnoreParserErrors);

            // Writes exactly one result object per invocation.
            Cmdlet.WriteObject(syncResult);
        }

        /// <summary>
        /// Logs the bound AbortOnWarningLevel, not the effective level, so a run with Force still
        /// shows High here even though None was used.
        /// </summary>
        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
                       {
                           {"Source",Cmdlet.Source},
                           {"Target",Cmdlet.Target},
                           {"AbortOnWarningLevel", Cmdlet.AbortOnWarningLevel},
                           {"FilterPath",Cmdlet.FilterPath},
                           {"IgnoreStaticData", Cmdlet.IgnoreStaticData.IsPresent},
                           {"IgnoreAdditional", Cmdlet.IgnoreAdditional.IsPresent},
                           {"SQLCompareOptions",Cmdlet.SQLCompareOptions},
                           {"TransactionIsolationLevel", Cmdlet.TransactionIsolationLevel},
                           {"QueryBatchTimeout", Cmdlet.QueryBatchTimeout},
                           {"Force", Cmdlet.Force},
                           {"IgnoreParserErrors", Cmdlet.IgnoreParserErrors},
                       };
        }

        protected override IDictionary<string, object> GetFURProperties()
        {
            // Parses Source a second time under the name "InputObject", separately from the schema
            // source built in Begin.
            var sourceObject = _objectParser.CreateFromParameterValue(Cmdlet.Source, "InputObject");
            return new Dictionary<string, object>
                       {
                           {
                               "Input Type", _objectParser.GetDescription(sourceObject)
                           },
                           {
                               "sql_compare_options", Cmdlet.SQLCompareOptions
                           },
                           {
                               "AbortOnWarningLevel", Cmdlet.AbortOnWarningLevel.ToString()
                           },
                           {
                               "Force", Cmdlet.Force.IsPresent
                           }
                       };
        }
    }
}
