/*
 * Resolves the full path of each command-line tool, and of the migrations targets file, by trying
 * candidate folders in order and returning the first path where the file exists. Each public
 * Locate method pairs a file name with its own not-found error and hands both to Locate. Locate
 * builds its candidates from GetSearchFolders, which reads the app setting again on every call, so
 * nothing is cached between lookups. When no candidate exists, the terminating error carries the
 * file name and every path that was tried, one per line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.ReadyRoll;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.ZalrilioTools
{
    /// <summary>
    /// Finds the command-line tools, and the migrations project targets, first in the folder the
    /// "ZalrilioToolsFolder" app setting names (relative to the module's folder when not rooted),
    /// then in the module's own folder. A tool is its program file: "SQLCompare.exe" on Windows,
    /// "SQLCompare" elsewhere.
    /// </summary>
    internal class ZalrilioToolLocator : IZalrilioToolLocator, IReadyRollLocator
    {
        /// <summary>
        /// An absent or empty value leaves the module folder as the only place searched.
        /// </summary>
        public const string ToolsFolderSetting = "ZalrilioToolsFolder";

        private readonly IConfigurationManager _configurationManager;
        private readonly IFileSystem _fileSystem;

        public ZalrilioToolLocator(IConfigurationManager configurationManager, IFileSystem fileSystem)
        {
            Guard.ArgumentNotNull(configurationManager, nameof(configurationManager));
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));

            _configurationManager = configurationManager;
            _fileSystem = fileSystem;
        }

        public string LocateCompare() => Locate(ProgramFile("SQLCompare"), ZalriLioToolErrors.SQLCompareNotFound);

        public string LocateDataCompare() => Locate(ProgramFile("SQLDataCompare"), ZalriLioToolErrors.SQLDataCompareNotFound);

        public string LocateDataGenerator() => Locate(ProgramFile("SQLDataGenerator"), ZalriLioToolErrors.SQLDataGeneratorNotFound);

        public string LocateDoc() => Locate(ProgramFile("SQLDoc"), ZalriLioToolErrors.SQLDocNotFound);

        /// <summary>
        /// The targets file has the same name on every platform, so it does not go through
        /// ProgramFile.
        /// </summary>
        public string LocateReadyRollTargets() => Locate("ReadyRoll.Data.Schema.SSDT.targets", ZalriLioToolErrors.ReadyRollTargetsNotFound);

        /// <summary>
        /// Only the program name changes by platform: "SQLDoc" becomes "SQLDoc.exe" on Windows and
        /// stays "SQLDoc" elsewhere.
        /// </summary>
        private static string ProgramFile(string assemblyName)
        {
            return System.OperatingSystem.IsWindows() ? assemblyName + ".exe" : assemblyName;
        }

        private string Locate(string fileName, Error<string> notFound)
        {
            // ToList fixes the candidates, so the list that is searched is the same list reported
            // on failure.
            var candidates = GetSearchFolders().Select(folder => Path.Combine(folder, fileName)).ToList();
            // The first existing file wins, so a tool in the configured folder shadows one beside
            // the module.
            var found = candidates.FirstOrDefault(_fileSystem.FileExists);
            if (found == null)
            {
                throw TerminatingException.New(notFound, null, fileName, string.Join("\r\n", candidates));
            }
            return found;
        }

        private IEnumerable<string> GetSearchFolders()
        {
            var moduleFolder = typeof(ZalrilioToolLocator).Assembly.Directory();
            // The "?." gives null when the key is missing from the app settings altogether.
            var setting = _configurationManager.GetConfiguration().AppSettings[ToolsFolderSetting]?.Value;
            if (!string.IsNullOrEmpty(setting))
            {
                // Path.Combine returns the setting itself when it is rooted. GetFullPath then
                // resolves relative parts: module folder "C:\m" with setting "..\tools" gives
                // "C:\m\..\tools", which becomes "C:\tools".
                yield return Path.GetFullPath(Path.Combine(moduleFolder, setting));
            }
            // The module folder is always searched, and always last, even when the setting is
            // present.
            yield return moduleFolder;
        }
    }
}
