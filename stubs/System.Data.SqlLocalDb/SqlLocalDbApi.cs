// Stands in for System.Data.SqlLocalDb's LocalDB API wrapper (a LocalDB library not served here):
// LocalDB is installed when Windows lists an installed version in the registry; elsewhere never.
using Microsoft.Win32;

namespace System.Data.SqlLocalDb
{
    public class SqlLocalDbApi : ISqlLocalDbApi
    {
        public bool IsLocalDBInstalled()
        {
            if (!OperatingSystem.IsWindows())
            {
                return false;
            }
            using (var versions = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Local DB\Installed Versions"))
            {
                return versions != null && versions.SubKeyCount > 0;
            }
        }
    }
}
