/*
 * Loads and saves HTML documents through the file-system abstraction, opening each file for
 * read-write with no sharing so no other handle can use it meanwhile.
 */
using System.IO;
using HtmlAgilityPack;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    internal class HtmlLoader : IHtmlLoader
    {
        readonly IFileSystem _fileSystem;

        public HtmlLoader(IFileSystem fileSystem)
        {
            Guard.ArgumentNotNull(fileSystem, "fileSystem");

            _fileSystem = fileSystem;
        }

        public HtmlDocument LoadHtml(string path)
        {
            var document = new HtmlDocument();

            using (Stream stream = _fileSystem.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                document.Load(stream);
                // Setting this after loading still affects the later Save, which then writes empty
                // elements in closed form.
                document.OptionWriteEmptyNodes = true;
            }

            return document;
        }

        public void SaveHtml(HtmlDocument document, string path)
        {
            // Truncate replaces the existing content of the file rather than creating a new file.
            using (Stream stream = _fileSystem.Open(path, FileMode.Truncate, FileAccess.ReadWrite, FileShare.None))
            {
                document.Save(stream);
            }
        }
    }
}
