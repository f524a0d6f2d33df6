using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.SQLDoc.Engine
{
    internal static class Utilities
    {
        /// <summary>
        /// The relative path, with forward slashes, from the folder holding fromFile to toFile; both
        /// are relative to the same root. For example from "a/b/page.html" to "a/c/x.png" gives
        /// "../c/x.png", and to "" (the root folder) gives "../../". Folder names compare without
        /// regard to case.
        /// </summary>
        public static string GetRelativePathBetweenFiles(string fromFile, string toFile)
        {
            List<string> fromFolders = Split(fromFile);
            List<string> toParts = Split(toFile);
            if (fromFolders.Count > 0)
            {
                fromFolders.RemoveAt(fromFolders.Count - 1);
            }

            // The target's last part is its file name, never matched as a folder.
            int common = 0;
            while (common < fromFolders.Count && common < toParts.Count - 1
                   && string.Equals(fromFolders[common], toParts[common], StringComparison.OrdinalIgnoreCase))
            {
                common++;
            }

            string up = string.Concat(Enumerable.Repeat("../", fromFolders.Count - common));
            return up + string.Join("/", toParts.Skip(common));
        }

        private static List<string> Split(string path)
        {
            return (path ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
