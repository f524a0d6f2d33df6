/*
 * Produces one release artifact per invocation in Begin. Source and Target are first parsed by the
 * object parser, and any build-artifact target is rejected. A build-artifact source needs exactly
 * one DatabaseConnection target and goes to the Zalrilio generator. Any other source has both
 * sides parsed again as schema sources and goes, with every comparison option, to the SQL Source
 * Control generator. The FUR and logging methods parse Source and Target again on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Commands;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.PowerShell.ParameterParsing;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;
using ZalriLio.DLMAutomation.Shared.Errors;
using ISessionState = ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions.ISessionState;
using ZalriLio.DLMAutomation.PowerShell.Errors;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class NewDlmDatabaseReleaseCommandImpl : DlmAutomationCommandImpl<NewDlmDatabaseReleaseCommand>
    {
        /// <summary>
        /// Used only on the non-build-artifact path to turn Source and Target into schema sources.
        /// </summary>
        readonly ISchemaSourceParser _schemaSourceParser;
        readonly IObjectParser _objectParser;
        /// <summary>
        /// The two generators are mutually exclusive per call; Begin picks one depending on what
        /// Source parses to.
        /// </summary>
        readonly ISqlSourceControlReleaseArtifactGenerator _sqlSourceControlReleaseArtifactGenerator;
        readonly IZalrilioDatabaseReleaseArtifactGenerator _zalrilioDatabaseReleaseArtifactGenerator;

       

        public NewDlmDatabaseReleaseCommandImpl(ISqlSourceControlReleaseArtifactGenerator sqlSourceControlReleaseArtifactGenerator, IZalrilioDatabaseReleaseArtifactGenerator zalrilioDatabaseReleaseArtifactGenerator, ISchemaSourceParser schemaSourceParser, IObjectParser objectParser, NewDlmDatabaseReleaseCommand cmdlet, CmdletServices services) : base(cmdlet, services)
        {
            _sqlSourceControlReleaseArtifactGenerator = sqlSourceControlReleaseArtifactGenerator;
            _zalrilioDatabaseReleaseArtifactGenerator = zalrilioDatabaseReleaseArtifactGenerator;
            _schemaSourceParser = schemaSourceParser;
            _objectParser = objectParser;
        }

        protected override void Begin()
        {
            var sqlCompareOptions = Cmdlet.SQLCompareOptions;
            var source = _objectParser.CreateFromParameterValue(Cmdlet.Source, "Source");
            // ToList makes the target enumerable more than once and gives Count and First for the
            // checks below.
            var target = _objectParser.CreateFromParameterValues(Cmdlet.Target, "Target").ToList();

            // Runs before the source type is checked, so a build artifact among the targets fails
            // both paths, even with a connection as the source.
            if(target.Any(x=> x is ZalrilioDatabaseBuildArtifact))
                throw TerminatingException.New(PowershellErrors.NewReleaseDoesNotSupportZalrilioDatabaseBuildArtifactAsTarget, null, target);

            if (source is ZalrilioDatabaseBuildArtifact sourceBuildArtifact)
            {
                // Two targets fail here even if both are connections, e.g. Source build artifact
                // with Target @(conn1, conn2).
                if(target.Count != 1)
                    throw TerminatingException.New(PowershellErrors.NewReleaseRequiresTargetIsSingleDatabaseConnection, null, target);

                // This error passes the single offending target rather than the whole list.
                if (!(target.First() is DatabaseConnection))
                    throw TerminatingException.New(PowershellErrors.NewReleaseRequiresTargetIsSingleDatabaseConnection, null, target.First());

                var targetDatabaseConnection = target.First() as DatabaseConnection;
                
                var dbReleaseArtifact = _zalrilioDatabaseReleaseArtifactGenerator.GenerateReleaseArtifact(sourceBuildArtifact, targetDatabaseConnection);
                
                Cmdlet.WriteObject(dbReleaseArtifact);
                // Returning here skips the schema-source path, so only one artifact is written.
                return;
            }
            // The raw parameters are parsed again by the schema source parser; targets may be
            // several, and the source is a single value.
            var targetSchemaSources = _schemaSourceParser.CreateSourcesFromParameterValue(Cmdlet.Target, "Target").ToList();
             var sourceSchemaSource = _schemaSourceParser.CreateSourceFromParameterValue(Cmdlet.Source, "Source");
             var sqlSourceDatabaseRelease = _sqlSourceControlReleaseArtifactGenerator.GenerateReleaseArtifact(targetSchemaSources,
                                                                                                              sourceSchemaSource,
                                                                                                              Cmdlet.FilterPath,
                                                                                                              sqlCompareOptions,
                                                                                                              Cmdlet.TransactionIsolationLevel,
                                                                                                              Cmdlet.IgnoreStaticData,
                                                                                                              Cmdlet.IncludeIdenticalsInReport,
                                                                                                              Cmdlet.IgnoreAdditional,
                                                                                                              CheckStopping,
                                                                                                              Cmdlet.IgnoreParserErrors, Cmdlet.AbortOnWarningLevel);
             Cmdlet.WriteObject(sqlSourceDatabaseRelease);


        }

        /// <summary>
        /// Adds per-type target counts to the fixed keys. Example: targets [connection, connection,
        /// folder] give Number Of Targets 3, Unique Target Types 2, and two TargetCount entries
        /// with counts 2 and 1.
        /// </summary>
        protected override IDictionary<string, object> GetFURProperties()
        {
            var source = _objectParser.CreateFromParameterValue(Cmdlet.Source, "Source");
            var sourceType = _objectParser.GetDescription(source);
            var targets = _objectParser.CreateFromParameterValues(Cmdlet.Target, "Target").ToList();
            var targetTypes = targets.Select(_objectParser.GetDescription).Distinct();
            var numTargets = targets.Count;
            var numUniqueTypes = targetTypes.Count();
            var furProperties = new Dictionary<string, object>{{"Source Type", sourceType}, 
                                                               {"sql_compare_options", Cmdlet.SQLCompareOptions},
                                                               {"Number Of Targets", numTargets},
                                                               {"Unique Target Types", numUniqueTypes},
                                                               {"AbortOnWarningLevel", Cmdlet.AbortOnWarningLevel.ToString()}
            };

            // Keys are unique because grouping is by description, and the "TargetCount." prefix
            // keeps them apart from the fixed keys, so Add does not throw on a duplicate.
            foreach (var grouping in targets.GroupBy(_objectParser.GetDescription).Select(x=> new {SchemaType = x.Key, Count = x.Count()}))
                furProperties.Add($"TargetCount.{grouping.SchemaType}", grouping.Count);

            return furProperties;
        }

        /// <summary>
        /// Source and Target are parsed only when set, so logging still works when either is
        /// missing. Targets are joined with ", " using each parsed object's string form.
        /// </summary>
        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            IEnumerable<object> target = null;
            object source = null;
            if (Cmdlet.Target != null)
            {
                target = _objectParser.CreateFromParameterValues(Cmdlet.Target, "Target").ToList();
            }
            if (Cmdlet.Source != null)
            {
                source = _objectParser.CreateFromParameterValue(Cmdlet.Source, "Source");
            }
            return new Dictionary<string, object>
                       {{"Source", source},
                           {"Target", target != null ? string.Join(", ", target) : null},
                           {"FilterPath", Cmdlet.FilterPath},
                           {"IgnoreStaticData", Cmdlet.IgnoreStaticData.IsPresent},
                           {"IgnoreAdditional", Cmdlet.IgnoreAdditional.IsPresent},
                           {"SQLCompareOptions", Cmdlet.SQLCompareOptions},
                           {"TransactionIsolationLevel", Cmdlet.TransactionIsolationLevel},
                           {"IncludeIdenticalsInReport", Cmdlet.IncludeIdenticalsInReport},
                           {"IgnoreParserErrors", Cmdlet.IgnoreParserErrors},
                           {"AbortOnWarningLevel", Cmdlet.AbortOnWarningLevel}
                       };
        }
    }
}
