/*
 * Runs the shared bookkeeping around every cmdlet's pipeline stages. The sealed BeginProcessing,
 * ProcessRecord, EndProcessing and StopProcessing methods each call the matching virtual hook that
 * subclasses override (Begin, Process, End, Stop), then flush the log. The bookkeeping covers
 * product information logging, one-time per-session steps tracked through the session store,
 * verbose logging of parameter values, and a "started" feature usage event. When parameters are
 * logged and the event is sent depends on pipeline input: once in BeginProcessing for cmdlets
 * without pipeline parameters, once per record in ProcessRecord for cmdlets with them. HandleError
 * turns exceptions into ErrorRecords and decides which ones to report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ZalriLio.DLMAutomation.PowerShell.Errors;
using ZalriLio.DLMAutomation.PowerShell.Logging;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Errors.Reporting;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Session;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.PowerShell
{
    public abstract class DlmAutomationCommandImpl<TCmdlet> : ZalriLio.PowerShell.CommandImpl<TCmdlet>
        where TCmdlet : Cmdlet
    {
        private readonly ICmdletLog _log;
        private readonly IErrorReporter _errorReporter;
        private readonly ISessionStore _sessionStore;
        private readonly IFileSystem _fileSystem;
        private readonly IFeatureUsageReporter _featureUsageReporter;
        private readonly IMachineInformationGetter _machineInformationGetter;
        /// <summary>
        /// True when any [Parameter] member accepts pipeline input, by value or by property name.
        /// Such values are bound only per record, so parameter logging and the started event move
        /// into ProcessRecord.
        /// </summary>
        private readonly bool _hasPipelineParameter;
        /// <summary>
        /// Stays null until IsFirstCmdletInSession first runs, then caches the answer for this
        /// instance.
        /// </summary>
        private bool? _isFirstCmdletInSession;
        /// <summary>
        /// Names of the [Parameter] members. They are the keys used to index the dictionary
        /// returned by GetAllParametersWithValuesForLogging.
        /// </summary>
        private readonly ISet<string> _parameterNames;

        protected ILog Log => _log;

        protected DlmAutomationCommandImpl(TCmdlet cmdlet, CmdletServices services)
            : base(cmdlet)
        {
            Guard.ArgumentNotNull(services, nameof(services));

            _log = services.Log;
            _errorReporter = services.ErrorReporter;
            _sessionStore = services.SessionStore;
            _fileSystem = services.FileSystem;
            _featureUsageReporter = services.FeatureUsageReporter;
            _machineInformationGetter = services.MachineInformationGetter;

            // GetMembers with no binding flags returns the public members of the runtime cmdlet
            // type, including inherited ones; the true argument also matches inherited
            // ParameterAttribute declarations.
            var parameters = cmdlet.GetType()
                .GetMembers()
                .Where(mi => mi.HasCustomAttribute<ParameterAttribute>(true))
                .ToList();

            // A member can carry several ParameterAttributes, one per parameter set; pipeline
            // input in any one of them counts.
            _hasPipelineParameter = parameters
                .SelectMany(mi => mi.GetCustomAttributes<ParameterAttribute>())
                .Any(pa => pa.ValueFromPipeline || pa.ValueFromPipelineByPropertyName);

            _parameterNames = new HashSet<string>(parameters.Select(mi => mi.Name));
        }

        private void LogProductInformation()
        {
            var type = Cmdlet.GetType();
            var assembly = type.Assembly;

            // Builds the Verb-Noun name from CmdletAttribute; for example, verb Get and noun Thing
            // give "Get-Thing".
            var cmdletFullName = type.SingleValue<CmdletAttribute, string>(attr => $"{attr.VerbName}-{attr.NounName}");
            var productName = assembly.GetProductName();
            var productVersion = assembly.GetFileVersion();
            var copyrightNotice = assembly.GetCopyrightNotice();

            Log.Info($"{cmdletFullName}, {productName} {productVersion}, {copyrightNotice}");
        }

        private void LogMachineInformation()
        {
            var machineInformation = _machineInformationGetter.GetMachineInformation();

            // Logs every key the machine information dictionary contains, in its enumeration
            // order.
            VerboseLogInformation("Machine Information", machineInformation, machineInformation.Keys);
        }

        protected internal override ErrorRecord HandleError(Exception exception)
        {
            // Flushing first makes buffered log output appear before the error record is written.
            _log.Flush();

            // An exception that isn't a TerminatingException is always reported; a
            // TerminatingException is reported only when its ShouldBeReported flag is set.
            var terminatingException = exception as TerminatingException;
            if (terminatingException == null || terminatingException.ShouldBeReported)
                _errorReporter.Report(exception);

            if(terminatingException == null) 
                return CoreErrors.UnhandledException.ToErrorRecord(exception, null, exception);

            return terminatingException.ToErrorRecord();
        }

        public sealed override void BeginProcessing()
        {
            LogProductInformation();
            // Temp cleanup, machine information logging and the license notice happen only in the
            // first cmdlet of the session.
            if (IsFirstCmdletInSession())
            {
                CleanupTempFolder();
                LogMachineInformation();
                PrintLicenseTerms();
            }
            // For pipeline cmdlets, parameters are not yet bound at this point, so ProcessRecord
            // logs them instead.
            if (!_hasPipelineParameter)
            {
                LogParameters();
            }
            
            if (!_hasPipelineParameter)
            {
                SendFeatureUsageEvent();
                _log.Flush();
            }

            // The subclass hook runs after the bookkeeping; the flush that follows pushes out
            // whatever the hook logged before records are processed.
            Begin();
            _log.Flush();
        }

        private void PrintLicenseTerms()
        {
            // Printed through the info log, and only once per session, since BeginProcessing calls
            // it only for the first cmdlet.
            _log.Info(@"
Use of this functionality requires a SQL Toolbelt license.
If you are unsure of your current user license entitlement please contact licensing@toolvendor.example
");
        }

        protected virtual void Begin()
        {
        }

        public sealed override void ProcessRecord()
        {
            // ProcessRecord runs once per pipeline input, so three piped objects produce three
            // parameter logs and three started events.
            if (_hasPipelineParameter)
            {
                LogParameters();
                SendFeatureUsageEvent();
                _log.Flush();
            }

            Process();
            _log.Flush();
        }

        protected virtual void Process()
        {
        }

        public sealed override void EndProcessing()
        {
            End();
            _log.Flush();
        }

        protected virtual void End()
        {
        }
        
		/// <summary>
		/// PowerShell calls this when the running pipeline is stopped, for example by Ctrl+C.
		/// </summary>
		public sealed override void StopProcessing()
        {
            Stop();
            _log.Flush();
        }

		protected virtual void Stop()
		{
		}

        /// <summary>
        /// The first call checks for the "HasAnyCmdletRun" key and writes it if absent, so later
        /// cmdlets in the session see it. Caching the answer matters: without it, a second call
        /// from this same instance would find the key it just wrote and return false.
        /// </summary>
        private bool IsFirstCmdletInSession()
        {
            if (_isFirstCmdletInSession == null)
            {
                bool hasAnyCmdletRun;
                // Only the presence of the key matters; the stored value is ignored.
                if (_sessionStore.TryGetValue("HasAnyCmdletRun", out hasAnyCmdletRun))
                {
                    _isFirstCmdletInSession = false;
                }
                else
                {
                    _isFirstCmdletInSession = true;
                    _sessionStore.SetValue("HasAnyCmdletRun", true);
                }
            }

            return _isFirstCmdletInSession.Value;
        }

        private void CleanupTempFolder()
        {
            // Deletes entries older than 30 days under the DLM Automation temp path. It runs on a
            // thread-pool task that is not awaited, so BeginProcessing doesn't wait for it.
            Task.Run(() =>
            {
                _fileSystem.DeleteOldFilesAndFolders(_fileSystem.GetDlmAutomationTempPath(), TimeSpan.FromDays(30));
            });
        }

        private void SendFeatureUsageEvent()
        {
            var actionName = "started";

            // Whatever the override returns is attached to this started event; the default null
            // sends it without properties.
            var furProperties = GetFURProperties();

            SendFeatureUsageEvent(actionName, furProperties);
        }

        /// <summary>
        /// Sends a feature usage report of the form: <pre>
        /// cmdlet.{cmdlet-name}.{actionName}
        /// </pre>
        /// The cmdlet name includes the verb-noun prefix.
        /// In the "started" case, the cmdlet name will be automatic.
        /// Other usages may use different action names to method subesquent  events as needed.
        /// </summary>
        /// <param name="actionName"></param>
        protected void SendFeatureUsageEvent(string actionName, IDictionary<string, object> furProperties = null)
        {
            // The name is lower-cased before use; for example, "Get-Thing" with action "started"
            // reports "cmdlet.get-thing.started".
            var cmdletFriendlyName = Cmdlet.GetType().SingleValue<CmdletAttribute, string>(attr => $"{attr.VerbName}-{attr.NounName}");

            _featureUsageReporter.ReportFeatureUsage($"cmdlet.{cmdletFriendlyName.ToLowerInvariant()}.{actionName}", furProperties);
        }

        protected virtual IDictionary<string, object> GetFURProperties()
        {
            // only end result action must override this, as the started event
            // must not be augmented by other (hidden) request to get FUR properties
            return null;
        }

        private void LogParameters()
        {
            var parameters = GetAllParametersWithValuesForLogging();

            // A subclass can return null to skip parameter logging entirely.
            if (parameters != null)
            {
                VerboseLogInformation("Parameters", parameters, _parameterNames);
            }
        }

        /// <summary>
        /// The returned dictionary must contain every name in _parameterNames, because
        /// VerboseLogInformation indexes it by those names; a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        protected internal abstract IDictionary<string, object> GetAllParametersWithValuesForLogging();

        private void VerboseLogInformation(string informationLogHeader, IDictionary<string, object> dictionary, IEnumerable<string> keys)
        {
            var builder = new System.Text.StringBuilder();
            builder.AppendLine(informationLogHeader + ":");
            foreach (var key in keys)
            {
                // Null values print as the text null, for example "Database: null".
                builder.AppendLine($"{key}: {dictionary[key] ?? "null"}");
            }
            Log.Verbose(builder.ToString());
        }
    }
}
