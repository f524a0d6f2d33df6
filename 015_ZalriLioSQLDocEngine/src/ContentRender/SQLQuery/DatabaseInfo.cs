/*
 * Immutable holders for a database's metadata: DatabaseInfo bundles a list of DatabaseFileInfo
 * entries with two string-keyed property maps, and DatabaseFileInfo also turns its size values
 * into display text.
 */
using System.Collections.Generic;

namespace ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery
{
    internal sealed class DatabaseFileInfo
    {
        public DatabaseFileInfo(string name, string fileName, string fileGroupName, long fileSize, string typeDesc, long maxSize, long fileGrowth, bool isPercentGrowth)
        {
            Name = name;
            FileName = fileName;
            FileGroupName = fileGroupName;
            FileSize = fileSize;
            TypeDesc = typeDesc;
            MaxSize = maxSize;
            FileGrowth = fileGrowth;
            IsPercentGrowth = isPercentGrowth;
        }

        public string Name { get; }

        public string FileName { get; }

        public string FileGroupName { get; }

        public long FileSize { get; }

        public string TypeDesc { get; }

        public long MaxSize { get; }

        public long FileGrowth { get; }

        public bool IsPercentGrowth { get; }

        internal static string FileSizeToString(long size, bool isPercentGrowth = false)
        {
            // A value of -1 returns "unlimited" before the percent check, so it wins even when
            // isPercentGrowth is true.
            if (size == -1)
            {
                return "unlimited";
            }

            if (isPercentGrowth)
            {
                return $"{size.ToString("F")} {"percent"}";
            }

            // A non-percent size counts 8 KB units; each step divides by 1024 only when the value
            // exceeds 1000. For example, 256000 gives 2048000 KB, then 2000 MB, then 1.953125 GB.
            double amount = size * 8d;
            string unit = "KB";
            if (amount > 1000)
            {
                amount /= 1024;
                unit = "MB";
                if (amount > 1000)
                {
                    amount /= 1024;
                    unit = "GB";
                }
            }
            // "F" prints fixed-point with the current culture's default decimal digits.
            return $"{amount.ToString("F")} {unit}";
        }
    }

    public sealed class DatabaseInfo
    {
        internal DatabaseInfo(List<DatabaseFileInfo> files, Dictionary<string, string> generalProperties,
            Dictionary<string, string> options)
        {
            Files = files;
            GeneralProperties = generalProperties;
            Options = options;
        }

        /// <summary>
        /// Files is internal, so callers outside the assembly see only the two dictionaries.
        /// </summary>
        internal List<DatabaseFileInfo> Files { get; }

        public Dictionary<string, string> GeneralProperties { get; }

        public Dictionary<string, string> Options { get; }

    }
}
