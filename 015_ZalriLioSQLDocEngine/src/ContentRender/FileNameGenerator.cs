using System;
using System.Collections.Generic;
using System.IO;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Utils;

namespace ZalriLio.SQLDoc.Engine.ContentRender
{
    /// <summary>
    /// Lays the node tree out as folders and page files before any page is written.
    /// </summary>
    internal static class FileNameGenerator
    {
        /// <summary>
        /// Each node gets a folder (DirectoryName, ChildPath) for its children, named after the
        /// node, and each node with a page gets a Filename and a FilePath relative to the output
        /// root: a node with children has its page in its own folder, a leaf in its parent's.
        /// Names are made safe for file systems and unique within their folder without regard to
        /// case, a repeated name getting "_1", "_2", ... before the suffix.
        /// </summary>
        public static void GiveUniqueNames(TaggedNode root, string suffix, RenderContext render)
        {
            var usedNames = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            root.Node.DirectoryName = string.Empty;
            root.Node.ChildPath = string.Empty;
            Name(root.Node, string.Empty, suffix ?? string.Empty, usedNames);
        }

        public static string RemoveNastyBitsOfFileName(string name)
        {
            return FileNameSanitizer.Sanitize(name);
        }

        private static void Name(DatabaseObjectNode node, string parentFolder, string suffix, Dictionary<string, HashSet<string>> usedNames)
        {
            if (node.Parent != null)
            {
                node.DirectoryName = MakeUnique(RemoveNastyBitsOfFileName(node.Name), string.Empty, parentFolder, usedNames);
                node.ChildPath = Path.Combine(parentFolder, node.DirectoryName);
            }

            if (node.HasPage)
            {
                string pageFolder = node.Nodes.Count > 0 ? node.ChildPath : parentFolder;
                node.Filename = MakeUnique(RemoveNastyBitsOfFileName(node.GetShortName()), suffix, pageFolder, usedNames);
                node.FilePath = Path.Combine(pageFolder, node.Filename);
            }

            foreach (DatabaseObjectNode child in node.Nodes)
            {
                Name(child, node.ChildPath, suffix, usedNames);
            }
        }

        private static string MakeUnique(string name, string suffix, string folder, Dictionary<string, HashSet<string>> usedNames)
        {
            HashSet<string> used;
            if (!usedNames.TryGetValue(folder, out used))
            {
                used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                usedNames.Add(folder, used);
            }

            string candidate = name + suffix;
            for (int i = 1; !used.Add(candidate); i++)
            {
                candidate = name + "_" + i + suffix;
            }
            return candidate;
        }
    }
}
