/*
 * Formats server and database names for display, cutting long ones to a fixed width and marking
 * the cut.
 */
namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public static class DatabaseStringHelpers
    {
        public static string FormatDbServerAndName(string fullServerName, string fullDatabaseName, bool trimDisplayName = true)
        {
            // Only the server name is uppercased; the database name is kept exactly as given.
            string displayName = "[" + fullServerName.ToUpper() + "].[" + fullDatabaseName + "]";
            if (!trimDisplayName)
            {
                return displayName;
            }

            return TrimName(displayName, 60, "...]");
        }

        public static string FormatName(string databaseName)
        {
            return TrimName(databaseName, 30, "...");
        }

        private static string TrimName(string displayName, int trimLength, string trimEnd)
        {
            if (displayName.Length <= trimLength)
            {
                return displayName;
            }

            // Keeps trimLength minus 3 characters and appends trimEnd. Example: a 70-character
            // display name with limit 60 becomes its first 57 characters plus "...]", 61 in total.
            // A 40-character name given to FormatName becomes 27 characters plus "...", 30 in
            // total.
            return displayName.Substring(0, trimLength - 3) + trimEnd;
        }
    }
}
