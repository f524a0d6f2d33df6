/*
 * Replaces each quoted "{name}" placeholder in a script with the bytes of a matching file from the
 * project's intermediate output folder, written as a hexadecimal literal. Names are compared
 * case-insensitively against file names in that folder and all its subfolders, either exactly or
 * with .dll appended. A name that matches no file raises a FileException naming the script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    internal sealed class InlineDependencyHandler : IInlineDependencyHandler
    {
        public string AdaptScriptTextForInlineDependencies(string filePath, string scriptText, ProjectFileSystemInfo projectFileSystemInfo)
        {
            var result = scriptText; // replacing content with hex'd dll value

            // The lazy group stops at the first closing brace and quote, so "{a}" and "{b}" on one
            // line are two placeholders; the quotes belong to the match and are replaced as well.
            var regex = new Regex(@"""{(.*?)}""");
            var matches = regex.Matches(result);

            if (matches.Count == 0)
            {
                return result;
            }

            // The folder is listed once per script, and only when at least one placeholder exists.
            var intermediateOutputFiles = GetIntermediateOutputFiles(projectFileSystemInfo);

            foreach (Match match in matches)
            {
                var matchFileName = match.Groups[1].Value;
                // SQL names can be 128 chars long. Screen out longer ones to eliminate DoS with absurdly long names.
                if (matchFileName.Length > 0 && matchFileName.Length <= 255)
                {
                    // When several subfolders hold a matching file, the first one in enumeration
                    // order wins.
                    var foundFilePath = intermediateOutputFiles.FirstOrDefault(@file => matchFileName.Equals(Path.GetFileName(@file), StringComparison.OrdinalIgnoreCase)
                            || (matchFileName + ".dll").Equals(Path.GetFileName(@file), StringComparison.OrdinalIgnoreCase));

                    if (foundFilePath == null)
                    {
                        throw new FileException($"Cannot find the file '{matchFileName}' specified in '{filePath}'." +
                                                     " Please check that you have added a reference to the" +
                                                     " assembly (or project), and that the solution has been built.",
                                                     filePath);
                    }

                    var dllFile = File.ReadAllBytes(foundFilePath);
                    // Each byte becomes two upper-case hex digits after a lower-case 0x; for
                    // example, bytes 0x0A and 0xFF give "0x0AFF".
                    var hexdString = "0x" + string.Concat(dllFile.Select(b => b.ToString("x2"))).ToUpper();

                    // Escaping makes the braces literal. IgnoreCase also replaces differently
                    // cased copies of the same placeholder, and all copies go at once, so a
                    // repeated match later finds nothing left to replace.
                    result = Regex.Replace(result, Regex.Escape(match.Groups[0].Value), Regex.Escape(hexdString), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                }
            }
            return result;
        }

        private static IReadOnlyCollection<string> GetIntermediateOutputFiles(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var intermediateOutputFilePath = Path.Combine(projectFileSystemInfo.ProjectFolderPath, projectFileSystemInfo.DatabaseProjectSettings.IntermediateOutputPath);
            // With no folder, the list is empty, so any placeholder that is processed then fails
            // with FileException.
            if (!Directory.Exists(intermediateOutputFilePath))
            {
                return new List<string>();
            }

            return Directory.EnumerateFiles(intermediateOutputFilePath, "*.*", SearchOption.AllDirectories).ToList();
        }
    }
}
