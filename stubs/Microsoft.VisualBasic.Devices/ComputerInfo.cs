// Stand-in for Microsoft.VisualBasic.Devices.ComputerInfo, which .NET 10 lacks: only the members
// that 012's ComputerInfo reads, computed from this machine through the framework's GC memory info.
using System;

namespace Microsoft.VisualBasic.Devices
{
    public class ComputerInfo
    {
        public ulong TotalPhysicalMemory => (ulong)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        public ulong AvailablePhysicalMemory
        {
            get
            {
                var info = GC.GetGCMemoryInfo();
                return (ulong)Math.Max(0L, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes);
            }
        }
    }
}
