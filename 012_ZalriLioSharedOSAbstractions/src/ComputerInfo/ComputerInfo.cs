using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualBasic.Devices;

namespace ZalriLio.Shared.OSAbstractions.ComputerInfo
{
    /// <inheritdoc />
    /// <summary>
    ///     Provides an abstraction of the the <see cref="T:Microsoft.VisualBasic.Devices.ComputerInfo" /> class
    /// </summary>
    public interface IComputerInfo
    {
        /// <inheritdoc cref="Microsoft.VisualBasic.Devices.ComputerInfo.TotalPhysicalMemory" />
        ulong TotalPhysicalMemory();

        /// <inheritdoc cref="Microsoft.VisualBasic.Devices.ComputerInfo.AvailablePhysicalMemory" />
        ulong AvailablePhysicalMemory();
    }

    /// <inheritdoc />
    /// <summary>
    ///     Provides a wrapping of an instance of
    ///     <see cref="T:Microsoft.VisualBasic.Devices.ComputerInfo" /> to make it available through an
    ///     <see cref="T:ZalriLio.Shared.OSAbstractions.ComputerInfo.IComputerInfo" /> interface
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class ComputerInfo : IComputerInfo
    {
        /// <summary>
        /// A single shared instance serves every wrapper, since it keeps no per-caller state.
        /// </summary>
        private static readonly Microsoft.VisualBasic.Devices.ComputerInfo ComputerInfoImpl =
            new Microsoft.VisualBasic.Devices.ComputerInfo();

        public ulong TotalPhysicalMemory()
        {
            // The values are byte counts; for example 8 GB of RAM reads as 8589934592.
            return ComputerInfoImpl.TotalPhysicalMemory;
        }

        public ulong AvailablePhysicalMemory()
        {
            // Each read asks the system again, so repeated calls can differ as memory use changes.
            return ComputerInfoImpl.AvailablePhysicalMemory;
        }
    }
}
