/*
 * Defines Unregister-DlmSerialNumber, which takes no parameters and deactivates the current serial
 * through the licensing facade. Success is logged only after the facade returns. Because the
 * cmdlet has no parameters, its logging dictionary is empty.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsLifecycle.Unregister, Nouns.DlmPrefix + Nouns.SerialNumber)]
    [OutputType(typeof (void))]
    public class UnregisterDlmSerialNumberCommand : DlmAutomationCommandBase<UnregisterDlmSerialNumberCommand, UnregisterDlmSerialNumberCommandImpl>
    {}

    public class UnregisterDlmSerialNumberCommandImpl : DlmAutomationCommandImpl<UnregisterDlmSerialNumberCommand>
    {
        private readonly ILicensingFacade _licensingFacade;

        public UnregisterDlmSerialNumberCommandImpl(ILicensingFacade licensingFacade, UnregisterDlmSerialNumberCommand cmdlet, CmdletServices services)
            : base(cmdlet, services)
        {
            Guard.ArgumentNotNull(licensingFacade, "licensingFacade");
            _licensingFacade = licensingFacade;
        }

        protected override void Process()
        {
            // Takes no serial, so whichever serial the facade holds is the one deactivated.
            _licensingFacade.DeactivateSerialNumber();
            Log.Info("Successfully deactivated serial key");
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            // Returns an empty dictionary rather than null, since there is nothing to log.
            return new Dictionary<string, object>();
        }
    }
}
