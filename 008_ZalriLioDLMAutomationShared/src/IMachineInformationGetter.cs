/*
 * Contract for host details: a combined key-value map plus separate getters, all returning text
 * except the processor count.
 */
using System.Collections.Generic;

namespace ZalriLio.DLMAutomation.Shared
{
    public interface IMachineInformationGetter
    {
        IDictionary<string, object> GetMachineInformation();

        string GetOperatingSystemVersion();

        string GetOperatingSystemBitVersion();

        string GetTotalPhysicalMemory();

        int GetNumberOfProcessors();

        string GetWindowsInstallationType();
    }
}
