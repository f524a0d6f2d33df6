/*
 * Turns "type=pattern" strings from project settings into case-insensitive regex exclusion items.
 * Malformed entries are skipped and patterns that fail to compile are logged, so one bad entry
 * does not stop the rest from loading.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using log4net;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public static class ExcludedDatabaseObjectRegexProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExcludedDatabaseObjectRegexProvider));

        public static List<DatabaseObjectRegexItem> GetRegexObjectListFromStringList(List<string> objectList)
        {
            var regexObjectList = new List<DatabaseObjectRegexItem>();
            foreach (var item in objectList)
            {
                var indexOfEquals = item.IndexOf('=');

                // Uses the same split rule as DatabaseObjectRef, where only the first '='
                // separates: "Table=a=b" gives type "Table" and pattern "a=b".
                if (indexOfEquals <= 0 || indexOfEquals >= item.Length - 1)
                {
                    // Only check valid items for Regex.
                    continue;
                }

                var objectType = item.Substring(0, indexOfEquals);
                var regexObjectString = item.Substring(indexOfEquals + 1, item.Length - indexOfEquals - 1);

                try
                {
                    regexObjectList.Add(new DatabaseObjectRegexItem(objectType,
                        new Regex(regexObjectString, RegexOptions.IgnoreCase)));
                }
                catch (Exception ex)
                {
                    // An invalid pattern such as "[" makes the Regex constructor throw
                    // ArgumentException; the item is logged and left out of the returned list.
                    Log.Error($"Could not load ExcludedObjects regex string from project properties (item: {item}, objectType: {objectType}, regExString: {regexObjectString})", ex);
                }
            }

            return regexObjectList;
        }
    }
}
