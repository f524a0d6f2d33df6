using System;

namespace ZalriLio.Shared.SQL.Server
{
    /// <summary>
    /// A server's product version: Major is 8 for SQL Server 2000, 9 for 2005, 10 for 2008 and so on.
    /// </summary>
    public class SQLServerVersion
    {
        public SQLServerVersion(int major, int minor, int build)
        {
            Major = major;
            Minor = minor;
            Build = build;
        }

        public int Major { get; private set; }

        public int Minor { get; private set; }

        public int Build { get; private set; }

        /// <summary>
        /// Reads "major.minor.build[.revision]"; missing or unreadable parts count as zero.
        /// </summary>
        public static SQLServerVersion Parse(string productVersion)
        {
            var parts = (productVersion ?? string.Empty).Split('.');
            return new SQLServerVersion(Part(parts, 0), Part(parts, 1), Part(parts, 2));
        }

        private static int Part(string[] parts, int index)
        {
            int value;
            return index < parts.Length && Int32.TryParse(parts[index], out value) ? value : 0;
        }

        public override string ToString()
        {
            return Major + "." + Minor + "." + Build;
        }
    }
}
