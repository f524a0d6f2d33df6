/*
 * Activates a serial number through the licensing facade and logs success. The serial is masked
 * whenever parameters are logged.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    public class RegisterDlmSerialNumberCommandImpl : DlmAutomationCommandImpl<RegisterDlmSerialNumberCommand>
    {
        private readonly ILicensingFacade _licensingFacade;

        public RegisterDlmSerialNumberCommandImpl(ILicensingFacade licensingFacade, 
                                                  RegisterDlmSerialNumberCommand cmdlet,
                                                  CmdletServices services)
            : base(cmdlet, services)
        {
            // Rejects a null facade at construction, so Process can call it without checking.
            Guard.ArgumentNotNull(licensingFacade, "licensingFacade");
            _licensingFacade = licensingFacade;
        }

        protected override void Process()
        {
            var serialKey = Cmdlet.InputObject;
            _licensingFacade.ActivateSerialNumber(serialKey);
            // Reached only when ActivateSerialNumber returns without throwing.
            Log.Info("Successfully activated serial key");
        }

        /// <summary>
        /// Logs only a mask when a serial is present, so the key itself never reaches the log.
        /// </summary>
        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
                   {{"InputObject", Cmdlet.InputObject == null ? null : "********"}};
        }
    }
}
