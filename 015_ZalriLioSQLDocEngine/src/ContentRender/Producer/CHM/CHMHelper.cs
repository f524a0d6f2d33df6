/*
 * Turns a folder of pages that are already written into a compiled help file. WriteProject lists
 * every file under the folder in a .hhp project, and writes a contents file that mirrors the node
 * tree and a flat, alphabetical index of the nodes with pages. Compile then runs hhc.exe on that
 * project in the same folder, so the project must be written first; the .chm name comes from the
 * project path. CompilerPath searches for the compiler again on every read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.CHM
{
    /// <summary>
    /// Writes the HTML Help project files for a set of pages and compiles them with the HTML Help
    /// Workshop's compiler, hhc.exe.
    /// </summary>
    public static class CHMHelper
    {
        private const string c_CompilerFolder = "HTML Help Workshop";
        private const string c_CompilerName = "hhc.exe";

        /// <summary>
        /// Where hhc.exe is, or null: it is looked for in the HTML Help Workshop folder under the
        /// program files folders, and only on Windows.
        /// </summary>
        public static string CompilerPath
        {
            get
            {
                if (!OperatingSystem.IsWindows())
                {
                    return null;
                }
                // ProgramFilesX86 is tried before ProgramFiles, so that copy wins when both exist.
                // A special folder that gives an empty path is skipped.
                return new[] { Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.ProgramFiles }
                    .Select(folder => Environment.GetFolderPath(folder))
                    .Where(folder => !string.IsNullOrEmpty(folder))
                    .Select(folder => Path.Combine(folder, c_CompilerFolder, c_CompilerName))
                    .FirstOrDefault(File.Exists);
            }
        }

        public static bool IsCHMCompilerInstalled
        {
            get { return CompilerPath != null; }
        }

        /// <summary>
        /// Writes name.hhp, name.hhc (the contents, the node tree) and name.hhk (the index of page
        /// titles) into folder, listing every file under it; returns the project file's path.
        /// </summary>
        internal static string WriteProject(string folder, string name, string title, DatabaseObjectNode root)
        {
            string projectPath = Path.Combine(folder, name + ".hhp");
            // Project files left from an earlier run are kept out of the list. Paths are made
            // relative with backslashes: for example, Server/index.html becomes Server\index.html.
            // The query is lazy and runs when the loop below enumerates it.
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(file => !file.EndsWith(".hhp") && !file.EndsWith(".hhc") && !file.EndsWith(".hhk"))
                .Select(file => Path.GetRelativePath(folder, file).Replace('/', '\\'))
                .OrderBy(file => file, StringComparer.OrdinalIgnoreCase);

            var project = new StringBuilder();
            project.AppendLine("[OPTIONS]");
            project.AppendLine("Compatibility=1.1 or later");
            project.AppendLine("Compiled file=" + name + ".chm");
            project.AppendLine("Contents file=" + name + ".hhc");
            project.AppendLine("Index file=" + name + ".hhk");
            // The default topic is the root node's page; a root with no file path gives an empty
            // entry.
            project.AppendLine("Default topic=" + (root.FilePath ?? string.Empty).Replace('/', '\\'));
            project.AppendLine("Display compile progress=No");
            project.AppendLine("Language=0x409 English (United States)");
            project.AppendLine("Title=" + title);
            project.AppendLine();
            project.AppendLine("[FILES]");
            foreach (string file in files)
            {
                project.AppendLine(file);
            }
            File.WriteAllText(projectPath, project.ToString(), Encoding.Default);

            var contents = new StringBuilder();
            BeginSitemap(contents);
            // This site properties object sets folder images for the contents tree.
            contents.AppendLine("<OBJECT type=\"text/site properties\"><param name=\"ImageType\" value=\"Folder\"></OBJECT>");
            contents.AppendLine("<UL>");
            AddContents(contents, root);
            contents.AppendLine("</UL>");
            EndSitemap(contents);
            File.WriteAllText(Path.Combine(folder, name + ".hhc"), contents.ToString(), Encoding.Default);

            var index = new StringBuilder();
            BeginSitemap(index);
            index.AppendLine("<UL>");
            // Nodes without pages are left out of the index, unlike the contents, and the rest are
            // sorted by name in the current culture, ignoring case.
            foreach (DatabaseObjectNode node in AllNodes(root).Where(node => node.HasPage).OrderBy(node => node.Name, StringComparer.CurrentCultureIgnoreCase))
            {
                index.Append("<LI> ");
                AddTopic(index, node);
            }
            index.AppendLine("</UL>");
            EndSitemap(index);
            File.WriteAllText(Path.Combine(folder, name + ".hhk"), index.ToString(), Encoding.Default);

            return projectPath;
        }

        /// <summary>
        /// Runs hhc.exe on the project. The compiler exits with 1 when it succeeds; the compiled
        /// file not being there afterwards is the failure that counts, reported with its output.
        /// </summary>
        internal static void Compile(string projectPath)
        {
            string compiler = CompilerPath;
            if (compiler == null)
            {
                throw new SQLDocException("The HTML Help Workshop compiler (" + c_CompilerName + ") is not installed.");
            }

            // The old .chm is deleted first, so finding one afterwards shows this run created it.
            // File.Delete does nothing when the file is absent.
            string chmPath = Path.ChangeExtension(projectPath, ".chm");
            File.Delete(chmPath);
            var startInfo = new ProcessStartInfo(compiler, "\"" + projectPath + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(projectPath)
            };
            using (Process process = Process.Start(startInfo))
            {
                // Standard output is read to the end before waiting, so the compiler cannot stall
                // on a full output pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (!File.Exists(chmPath))
                {
                    throw new SQLDocException("The compiled help file could not be created:\r\n" + output);
                }
            }
        }

        /// <summary>
        /// Yields the node itself, then its descendants depth first in tree order.
        /// </summary>
        private static IEnumerable<DatabaseObjectNode> AllNodes(DatabaseObjectNode node)
        {
            yield return node;
            foreach (DatabaseObjectNode child in node.Nodes.SelectMany(AllNodes))
            {
                yield return child;
            }
        }

        /// <summary>
        /// Each node becomes a list item, and a node with children opens a nested list of them, so
        /// the contents have the same shape as the tree.
        /// </summary>
        private static void AddContents(StringBuilder contents, DatabaseObjectNode node)
        {
            contents.Append("<LI> ");
            AddTopic(contents, node);
            if (node.Nodes.Count > 0)
            {
                contents.AppendLine("<UL>");
                foreach (DatabaseObjectNode child in node.Nodes)
                {
                    AddContents(contents, child);
                }
                contents.AppendLine("</UL>");
            }
        }

        private static void AddTopic(StringBuilder sitemap, DatabaseObjectNode node)
        {
            // Names and paths are HTML-encoded because they sit in attribute values; a quote or
            // ampersand would otherwise break the sitemap markup.
            sitemap.Append("<OBJECT type=\"text/sitemap\"><param name=\"Name\" value=\"").Append(WebUtility.HtmlEncode(node.Name)).Append("\">");
            // A node without a page, or with no file path yet, gets only a Name parameter and no
            // Local link.
            if (node.HasPage && node.FilePath != null)
            {
                sitemap.Append("<param name=\"Local\" value=\"").Append(WebUtility.HtmlEncode(node.FilePath.Replace('/', '\\'))).Append("\">");
            }
            sitemap.AppendLine("</OBJECT>");
        }

        private static void BeginSitemap(StringBuilder sitemap)
        {
            sitemap.AppendLine("<!DOCTYPE HTML PUBLIC \"-//IETF//DTD HTML//EN\">");
            sitemap.AppendLine("<HTML><HEAD></HEAD><BODY>");
        }

        private static void EndSitemap(StringBuilder sitemap)
        {
            sitemap.AppendLine("</BODY></HTML>");
        }
    }
}
