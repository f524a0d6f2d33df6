/*
 * Rewrites generated HTML documentation so the server and database names shown in it are the ones
 * supplied by the caller. UpdateHtml first locates the server folder and the single database
 * folder beneath it, so an unexpected folder layout throws before any page changes. It then
 * updates the tree page with the raw names and HTML-encodes both names. Next it edits the titles,
 * headers and database links of the server, database-list and database pages. Finally it rewrites
 * the breadcrumbs of every HTML file in the folder tree, each change being a load, in-place edit
 * and save through the HTML loader.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using HtmlAgilityPack;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    /// <summary>
    /// Updates the html in the documentation to reflect the database that has been documented (the original is
    /// constructed from the temporary database used to created the documentation).
    /// </summary>
    internal class SqlDocHtmlRewriter : ISqlDocHtmlRewriter
    {
        /// <summary>
        /// Name of the subfolder, under the server folder, whose index page lists the databases.
        /// </summary>
        const string UserDatabasesFolderName = "User_databases";
        const string IndexHtmlFileName = "index.html";

        readonly IFileSystem _fileSystem;
        readonly IHtmlLoader _htmlLoader;
        readonly ITreePageUpdater _treePageUpdater;

        public SqlDocHtmlRewriter(IFileSystem fileSystem, IHtmlLoader htmlLoader, ITreePageUpdater treePageUpdater)
        {
            Guard.ArgumentNotNull(fileSystem, "fileSystem");
            Guard.ArgumentNotNull(htmlLoader, "htmlLoader");
            Guard.ArgumentNotNull(treePageUpdater, "treePageUpdater");

            _fileSystem = fileSystem;
            _htmlLoader = htmlLoader;
            _treePageUpdater = treePageUpdater;
        }

        public void UpdateHtml(string docsFolderPath, string documentedServerName, string documentedDatabaseName)
        {
            var serverFolderPath = GetServerFolderPath(docsFolderPath);
            var databaseFolderPath = GetDatabaseFolderPath(serverFolderPath);
            _treePageUpdater.UpdateTreeView(Path.Combine(docsFolderPath, "tree.html"), documentedServerName, documentedDatabaseName);
            // Encoded only after the tree update so that names such as "a<b" reach the HTML pages
            // as "a&lt;b" without being encoded twice.
            documentedServerName = HttpUtility.HtmlEncode(documentedServerName);
            documentedDatabaseName = HttpUtility.HtmlEncode(documentedDatabaseName);
            UpdateServerPage(serverFolderPath, documentedServerName, documentedDatabaseName);
            UpdateDatabaseListPage(serverFolderPath, documentedDatabaseName);
            UpdateDatabasePage(databaseFolderPath, documentedDatabaseName);
            // Runs after the page edits and reloads those pages from disk, so their earlier
            // changes are kept alongside the breadcrumb changes.
            UpdateEveryFile(docsFolderPath, documentedServerName, documentedDatabaseName);
        }

        void UpdateServerPage(string serverFolderPath, string documentedServerName, string documentedDatabaseName)
        {
            var docPath = Path.Combine(serverFolderPath, IndexHtmlFileName);
            var document = _htmlLoader.LoadHtml(docPath);
            SetPageTitle(document, documentedServerName);
            SetPageHeader(document, documentedServerName);
            // The server page also lists the database, so it receives both names.
            SetDatabaseNameInList(document, documentedDatabaseName);
            _htmlLoader.SaveHtml(document, docPath);
        }

        void UpdateDatabaseListPage(string serverFolderPath, string documentedDatabaseName)
        {
            var docPath = Path.Combine(serverFolderPath, UserDatabasesFolderName, IndexHtmlFileName);
            var document = _htmlLoader.LoadHtml(docPath);
            SetDatabaseNameInList(document, documentedDatabaseName);
            _htmlLoader.SaveHtml(document, docPath);
        }

        void UpdateDatabasePage(string newDatabaseFolderPath, string documentedDatabaseName)
        {
            var docPath = Path.Combine(newDatabaseFolderPath, IndexHtmlFileName);
            var document = _htmlLoader.LoadHtml(docPath);
            SetPageTitle(document, documentedDatabaseName);
            SetPageHeader(document, documentedDatabaseName);
            _htmlLoader.SaveHtml(document, docPath);
        }

        void UpdateEveryFile(string docsFolderPath, string documentedServerName, string documentedDatabaseName)
        {
            // All subdirectories are searched, so every generated page, including tree.html and
            // the pages edited above, gets its breadcrumbs rewritten.
            var allTheFilesInTheDocs = _fileSystem.EnumerateFiles(docsFolderPath, "*.html", SearchOption.AllDirectories);

            foreach (var filePath in allTheFilesInTheDocs)
            {
                var document = _htmlLoader.LoadHtml(filePath);
                UpdateBreadcrumbsInDocument(document, documentedServerName, documentedDatabaseName);
                _htmlLoader.SaveHtml(document, filePath);
            }
        }

        static void UpdateBreadcrumbsInDocument(HtmlDocument doc, string documentedServerName, string documentedDatabaseName)
        {
            var breadCrumbs = doc.DocumentNode.SelectSingleNode(@"//div[@id=""breadcrumbs""]");
            // Pages without a breadcrumbs div are left unchanged.
            if (breadCrumbs == null) return;

            // Child counts decide which slots hold names: with 2 children only slot 1 becomes "
            // &gt; server"; with 6, slot 2 is the server and slot 5 becomes " &gt; database"; with
            // 7 or more, slot 2 is the server and slot 6 the database; counts 3 to 5 get only the
            // server in slot 2.
            if (breadCrumbs.ChildNodes.Count == 2) // This is the root index.html page
            {
                breadCrumbs.ChildNodes[1].InnerHtml = " &gt; " + documentedServerName;
            }
            if (breadCrumbs.ChildNodes.Count > 2) // This is a subpage
            {
                breadCrumbs.ChildNodes[2].InnerHtml = documentedServerName;
            }

            if (breadCrumbs.ChildNodes.Count == 6) // This is the page listing all databases
            {
                breadCrumbs.ChildNodes[5].InnerHtml = " &gt; " + documentedDatabaseName;
            }
            if (breadCrumbs.ChildNodes.Count > 6) // This is a subpage
            {
                breadCrumbs.ChildNodes[6].InnerHtml = documentedDatabaseName;
            }
        }

        string GetServerFolderPath(string docsFolderPath)
        {
            // Folders with these names, compared case-insensitively, hold shared assets and are
            // excluded so that only the server folder should remain.
            string[] standardFolders = { "Style", "Scripts", "Images" };
            var allFolders = _fileSystem.EnumerateDirectories(docsFolderPath, "*", SearchOption.TopDirectoryOnly)
                .Select(Path.GetFileName)
                .Where(f => !standardFolders.Any(sf => sf.Equals(f, StringComparison.InvariantCultureIgnoreCase)))
                .ToList();

            // Zero or several remaining folders both fail, for example a docs folder holding
            // "Style", "Images" and two other folders.
            if (allFolders.Count() != 1)
            {
                throw new Exception("Could not determine server folder name.");
            }

            return Path.Combine(docsFolderPath, allFolders.Single());
        }

        string GetDatabaseFolderPath(string serverFolderPath)
        {
            // Only directories are enumerated; loose files in the server folder do not affect the
            // count.
            var serverSubfolders = _fileSystem.EnumerateDirectories(serverFolderPath, "*", SearchOption.TopDirectoryOnly).ToList();

            // The server folder must hold exactly one subfolder, taken as the user databases
            // folder, which in turn must hold exactly one database folder; the subfolder is chosen
            // by count alone, not by name.
            if (serverSubfolders.Count() != 1)
            {
                throw new Exception("Could not determine user databases folder.");
            }

            var userDatabasesFolder = serverSubfolders.Single();
            var userDatabasesSubfolders = _fileSystem.EnumerateDirectories(userDatabasesFolder, "*", SearchOption.TopDirectoryOnly).ToList();
            if (userDatabasesSubfolders.Count() != 1)
            {
                throw new Exception("Could not determine database folder.");
            }

            return userDatabasesSubfolders.Single();
        }

        /// <summary>
        /// Each setter below edits the first matching node and assumes it exists; SelectSingleNode
        /// gives null when it does not, which makes the assignment throw.
        /// </summary>
        static void SetPageTitle(HtmlDocument document, string pageTitle)
        {
            document.DocumentNode.SelectSingleNode("//title").InnerHtml = pageTitle;
        }

        static void SetPageHeader(HtmlDocument document, string pageHeader)
        {
            // The second child of the pageTitle div receives the name with a leading space.
            document.DocumentNode.SelectSingleNode(@"//div[@id=""pageTitle""]").ChildNodes[1].InnerHtml = " " + pageHeader;
        }

        static void SetDatabaseNameInList(HtmlDocument document, string documentedDatabaseName)
        {
            // The first link after an image with class Database is taken as the database entry in
            // the list.
            document.DocumentNode.SelectSingleNode(@"//img[@class=""Database""]/following-sibling::a").InnerHtml = documentedDatabaseName;
        }
    }
}
