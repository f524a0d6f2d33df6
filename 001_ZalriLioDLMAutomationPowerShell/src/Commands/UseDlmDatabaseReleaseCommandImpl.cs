/*
 * Deploys a release artifact. Process collects the deploy options from the cmdlet into one
 * DeployReleaseArtifactParameters value, then picks an executor by the artifact's runtime type.
 * DatabaseRelease goes to the database release executor and ZalrilioDatabaseReleaseArtifact to the
 * artifact executor. Both executors receive the same parameters. An input of any other type
 * matches no case, so nothing is deployed and nothing is reported. The logging dictionary records
 * only whether an artifact was present, not its contents.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Commands;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class UseDlmDatabaseReleaseCommandImpl : DlmAutomationCommandImpl<UseDlmDatabaseReleaseCommand>
    {
        private readonly IZalrilioDatabaseReleaseArtifactExecutor _zalrilioDatabaseReleaseArtifactExecutor;
        private readonly IDatabaseReleaseExecutor _databaseReleaseExecutor;
        

        public UseDlmDatabaseReleaseCommandImpl(UseDlmDatabaseReleaseCommand cmdlet, CmdletServices services, IZalrilioDatabaseReleaseArtifactExecutor zalrilioDatabaseReleaseArtifactExecutor, IDatabaseReleaseExecutor databaseReleaseExecutor)
            : base(cmdlet, services)
        {
            _zalrilioDatabaseReleaseArtifactExecutor = zalrilioDatabaseReleaseArtifactExecutor;
            _databaseReleaseExecutor = databaseReleaseExecutor;
        }

        protected override void Process()
        {
            // Built once before dispatch, so both executors see identical settings.
            var deployParameters = new DeployReleaseArtifactParameters(
                Cmdlet.DeployTo,
                Cmdlet.SkipPreUpdateSchemaCheck,
                Cmdlet.SkipPostUpdateSchemaCheck,
                Cmdlet.QueryBatchTimeout,
                Cmdlet.AbortOnWarningLevel,
                Cmdlet.DisableMonitorAnnotation);
            // Cases are tested in order against the runtime type of InputObject.
            switch (Cmdlet.InputObject)
            {
                case DatabaseRelease databaseRelease:
                    _databaseReleaseExecutor.ApplyDatabaseRelease(databaseRelease, deployParameters);
                    break;
                case ZalrilioDatabaseReleaseArtifact zalrilioDatabaseReleaseArtifact:
                    _zalrilioDatabaseReleaseArtifactExecutor.ApplyZalrilioDatabaseReleaseArtifact(zalrilioDatabaseReleaseArtifact, deployParameters);
                    break;
            }
        }

        /// <summary>
        /// Reports which schema checks were skipped and the warning level as a string.
        /// </summary>
        protected override IDictionary<string, object> GetFURProperties()
        {
            return new Dictionary<string, object>
                   {
                       {"pre_validation_skipped", Cmdlet.SkipPreUpdateSchemaCheck.IsPresent},
                       {"post_validation_skipped", Cmdlet.SkipPostUpdateSchemaCheck.IsPresent},
                       {"AbortOnWarningLevel", Cmdlet.AbortOnWarningLevel.ToString()},
                   };
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
                       {
                           { "InputObject", Cmdlet.InputObject != null ? "Database Release": null },
                           { "DeployTo", Cmdlet.DeployTo },
                           { "SkipPreUpdateSchemaCheck", Cmdlet.SkipPreUpdateSchemaCheck },
                           { "SkipPostUpdateSchemaCheck", Cmdlet.SkipPostUpdateSchemaCheck },
                           { "QueryBatchTimeout", Cmdlet.QueryBatchTimeout },
                           {"AbortOnWarningLevel", Cmdlet.AbortOnWarningLevel},
                           { "DisableMonitorAnnotation", Cmdlet.DisableMonitorAnnotation },
                       };
        }
    }
}
