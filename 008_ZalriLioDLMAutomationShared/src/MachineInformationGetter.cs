/*
 * Gathers five host figures into a dictionary with fixed keys, reading each through the
 * environment, computer-info or registry abstraction. GetMachineInformation reads nothing itself;
 * it calls each public getter once. Each getter can also be called on its own. Only the
 * installation type touches the registry, and only on a Win32NT platform.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using ZalriLio.Shared.OSAbstractions.ComputerInfo;
using ZalriLio.Shared.OSAbstractions.Environment;
using ZalriLio.Shared.OSAbstractions.Registry;

namespace ZalriLio.DLMAutomation.Shared
{
    /// <summary>
    /// Reads the host machine's figures for the log of the first cmdlet in a session.
    /// </summary>
    public sealed class MachineInformationGetter : IMachineInformationGetter
    {
        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE, opened read-only below.
        /// </summary>
        private const string WindowsVersionKey = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";

        private readonly IEnvironment _environment;
        private readonly IComputerInfo _computerInfo;
        private readonly IRegistryKeyFactory _registryKeyFactory;

        public MachineInformationGetter(IEnvironment environment, IComputerInfo computerInfo, IRegistryKeyFactory registryKeyFactory)
        {
            Guard.ArgumentNotNull(environment, nameof(environment));
            Guard.ArgumentNotNull(computerInfo, nameof(computerInfo));
            Guard.ArgumentNotNull(registryKeyFactory, nameof(registryKeyFactory));

            _environment = environment;
            _computerInfo = computerInfo;
            _registryKeyFactory = registryKeyFactory;
        }

        public IDictionary<string, object> GetMachineInformation()
        {
            // Callers read the values by these exact keys. Every value is a string except the
            // processor count, which stays an int.
            return new Dictionary<string, object>
            {
                ["OperatingSystemVersion"] = GetOperatingSystemVersion(),
                ["OperatingSystemBitVersion"] = GetOperatingSystemBitVersion(),
                ["WindowsInstallationType"] = GetWindowsInstallationType(),
                ["TotalPhysicalMemory"] = GetTotalPhysicalMemory(),
                ["NumberOfProcessors"] = GetNumberOfProcessors()
            };
        }

        public string GetOperatingSystemVersion()
        {
            return _environment.OSVersion.VersionString;
        }

        public string GetOperatingSystemBitVersion()
        {
            return _environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
        }

        /// <summary>
        /// In gigabytes with one decimal, for example "15.5 GB".
        /// </summary>
        public string GetTotalPhysicalMemory()
        {
            // Bytes are divided by 2^30, so 16,642,998,272 bytes gives 15.5.
            var gigabytes = _computerInfo.TotalPhysicalMemory() / (1024.0 * 1024.0 * 1024.0);
            // Invariant culture keeps the decimal point a dot, whatever the host's regional
            // settings are.
            return gigabytes.ToString("0.0", CultureInfo.InvariantCulture) + " GB";
        }

        public int GetNumberOfProcessors()
        {
            return _environment.ProcessorCount;
        }

        /// <summary>
        /// Windows records it in the registry, for example "Client" or "Server Core". Other systems
        /// have no such thing, and a value that isn't there reads as "Unknown".
        /// </summary>
        public string GetWindowsInstallationType()
        {
            // Checked first, so the registry is never opened on other platforms.
            if (_environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return "Not Windows";
            }

            // Both keys are disposed when the using blocks end, and the subkey is opened without
            // write access.
            using (var baseKey = _registryKeyFactory.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            using (var versionKey = baseKey.OpenSubKey(WindowsVersionKey, false))
            {
                // A missing subkey gives null through "?.", and a missing or non-string value
                // gives null through "as"; either way the result is "Unknown".
                return versionKey?.GetValue("InstallationType", null) as string ?? "Unknown";
            }
        }
    }
}
