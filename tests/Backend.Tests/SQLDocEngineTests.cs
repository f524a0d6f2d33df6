/*
 * Exercises the SQL Doc engine in-process: a project saved to XML and loaded back, an object's
 * inclusion setting overriding the one set for its type, URIs built from names that contain dots
 * and slashes, unique file names for clashing object names, Markdown output of a small content
 * tree, the project page served with no server, and the Word producer stopping at the licence
 * check. The tests build their own projects with the helpers Source, Table and TempFile. Each test
 * that writes a file deletes it in a finally block. The nested Engine lets a DocumentationEngine
 * be created directly and runs documentation through a SimpleProgressTaskExecutor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xunit;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.SQLDoc.Engine.ContentRender;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer.Markdown;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Utils;
using SQLDocProject = ZalriLio.SQLDoc.Engine.Project.Project;

namespace Backend.Tests
{
    public class SQLDocEngineTests
    {
        /// <summary>
        /// Smallest usable DocumentationEngine: the base constructor gets null, and DocumentProject
        /// passes the work to the overload that takes an executor, giving it a
        /// SimpleProgressTaskExecutor.
        /// </summary>
        private sealed class Engine : DocumentationEngine
        {
            public Engine() : base(null)
            {
            }

            protected override ProgressExecResult DocumentProject(IProject project, string serverName)
            {
                return DocumentProject(new SimpleProgressTaskExecutor(), project, serverName);
            }
        }

        /// <summary>
        /// Live source for the named database on the loopback server; every other connection
        /// setting keeps the value it had after construction.
        /// </summary>
        private static LiveDatabaseSource Source(string database)
        {
            return new LiveDatabaseSource { ServerName = "127.0.0.1", DatabaseName = database };
        }

        /// <summary>
        /// Table in dbo with its short, two-part, bracketed and three-part bracketed names; for
        /// Sales and Orders these are dbo.Orders, [dbo].[Orders] and [Sales].[dbo].[Orders].
        /// </summary>
        private static DatabaseObject Table(string database, string name)
        {
            return new DatabaseObject("dbo", name, "dbo." + name, "[dbo].[" + name + "]", "[" + database + "].[dbo].[" + name + "]", SQLDocObjectType.None, SQLDocObjectType.Table);
        }

        /// <summary>
        /// Unique path in the temp folder. The N format gives the GUID without hyphens or braces,
        /// and no file is created here.
        /// </summary>
        private static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "sqldoc-" + Guid.NewGuid().ToString("N") + extension);
        }

        [Fact]
        public void Project_SavedToDisk_LoadsBackWithTheSameOptionsAndDatabases()
        {
            var project = new SQLDocProject(false, null);
            project.DefaultDataSource = new LiveDatabaseSource { ServerName = "127.0.0.1", IntegratedSecurity = false, UserName = "sa", Password = "pw", SavePassword = true };
            project.AddNewProjectItem(Source("Sales"));
            // AddNewProjectItem returns the new item, so HR is added and excluded in one step; the
            // loaded project must keep both items but select only Sales.
            project.SetExclude(project.AddNewProjectItem(Source("HR")), true);
            project.Name = "Sales docs";
            project.OutputStyle = OutputStyle.Markdown;
            // Excludes the SQL script section at the top level; after loading, it must be excluded
            // for Sales while other sections such as Permissions stay included.
            project.ExcludeTopLevel(Sections.SQLScript);
            project.FilePathOfSave = TempFile(".sqldoc");
            try
            {
                project.SaveToDisk();
                XElement root = XDocument.Load(project.FilePathOfSave).Root;
                // The root's ApproxVals attribute must equal the number of Option elements
                // actually written.
                Assert.Equal(root.Elements("Option").Count().ToString(), (string)root.Attribute("ApproxVals"));

                SQLDocProject loaded = SQLDocProject.LoadFromDisk(project.FilePathOfSave, false);

                Assert.Equal("Sales docs", loaded.Name);
                Assert.Equal(OutputStyle.Markdown, loaded.OutputStyle);
                Assert.True(loaded.IsExcluded("127.0.0.1", "Sales", Sections.SQLScript));
                Assert.False(loaded.IsExcluded("127.0.0.1", "Sales", Sections.Permissions));
                Assert.Equal(new[] { "HR", "Sales" }, loaded.AllProjectItems.Select(item => item.DatabaseName).OrderBy(name => name));
                Assert.Equal(new[] { "Sales" }, loaded.SelectedProjectItems.Select(item => item.DatabaseName));
                var source = (LiveDatabaseSource)loaded.DefaultDataSource;
                // SavePassword was set, so the password must come back together with the server,
                // the user name and the integrated-security flag.
                Assert.Equal(new object[] { "127.0.0.1", false, "sa", "pw" }, new object[] { source.ServerName, source.IntegratedSecurity, source.UserName, source.Password });
                // A freshly loaded project must not be dirty, even though loading set all of its
                // properties.
                Assert.False(loaded.Dirty);
            }
            finally
            {
                File.Delete(project.FilePathOfSave);
            }
        }

        [Fact]
        public void Project_FileWithOnlyOptions_LoadsWithAnEmptyLiveDataSourceToFillIn()
        {
            string path = TempFile(".sqldoc");
            // Smallest project file: one Option that gives the name by its URI and an ApproxVals
            // count of 1 to match it, with no data source and no databases.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project ApproxVals=\"1\">"
                + "<Option uri=\"http://sqldoc/project/name/\" value=\"Orders\" /></Project>");
            try
            {
                SQLDocProject loaded = SQLDocProject.LoadFromDisk(path, false);

                Assert.Equal("Orders", loaded.Name);
                // A file in this form must not be taken for an old project file version.
                Assert.False(loaded.IsOldProjectFileVersion);
                // With no data source in the file, the loader still supplies a LiveDatabaseSource
                // for the user to fill in.
                Assert.IsType<LiveDatabaseSource>(loaded.DefaultDataSource);
                Assert.Empty(loaded.AllProjectItems);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ProjectOptions_ObjectOverridesTheInclusionSetOnItsType()
        {
            var project = new SQLDocProject(false, null);
            UriHelper uris = project.UriHelper;
            LiveDatabaseSource sales = Source("Sales");
            project.AddNewProjectItem(sales);
            DatabaseObject orders = Table("Sales", "Orders");
            var view = new DatabaseObject("dbo", "Totals", "dbo.Totals", "[dbo].[Totals]", "[Sales].[dbo].[Totals]", SQLDocObjectType.None, SQLDocObjectType.View);

            // Excludes every table in Sales by setting the type-level inclusion option to false.
            project.SetOption(uris.UriForInclusion("Sales", SQLDocObjectType.Table), false);
            // Then includes Orders itself; the object-level setting must win over the type-level
            // one.
            project.SetExclude(sales, orders, false);

            Assert.False(project.IsExcluded("127.0.0.1", "Sales", orders));
            // Customers has no setting of its own, so it inherits the table exclusion, while the
            // view stays included because only tables were excluded.
            Assert.True(project.IsExcluded("127.0.0.1", "Sales", Table("Sales", "Customers")));
            Assert.False(project.IsExcluded("127.0.0.1", "Sales", view));
            Uri ordersUri = uris.UriForInclusion("Sales", orders);
            // For Orders, the nearest more general option is the database-level table setting, and
            // its value is false.
            Assert.Equal(OptionLevel.Database, project.Options.GetLevelOfMoreGeneralOption(ordersUri));
            Assert.False(project.Options.GetValueOfMoreGeneralOption(ordersUri));
            Assert.True(project.Options.IsOverridden(uris.UriForInclusion("Sales", SQLDocObjectType.Table)));
            // Inheriting the exclusion stores no value on Customers itself, so its own inclusion
            // value is null.
            Assert.Null(project.Options.GetInclusionValueWithoutInheritance(uris.UriForInclusion("Sales", Table("Sales", "Customers"))));
        }

        [Fact]
        public void UriHelper_DatabaseObjectUri_RoundTripsNamesWithDotsAndSlashes()
        {
            var uris = new UriHelper();

            // The database name contains a slash and the object name contains a dot and a slash;
            // both characters clash with URI path syntax.
            Uri uri = uris.UriForObject("Sales/2024", SQLDocObjectType.Table, "dbo.Order/Lines");
            string[] parts = uris.LocalPathAfterBase(uri).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal("Sales/2024", uris.GetDatabaseName(uri));
            // The path splits into databases, user, a segment that is not checked here, tables,
            // and the object.
            Assert.Equal(new[] { "databases", "user", "tables" }, new[] { parts[0], parts[1], parts[3] });
            // The object segment stays encoded and Decode restores dbo.Order/Lines, so the slash
            // inside the name did not create an extra segment.
            Assert.Equal("dbo.Order/Lines", UriHelper.Decode(parts[4]));
            // FromUri parses an inclusion URI back into its database and object names.
            InclusionOption option = InclusionOption.FromUri(uris, uris.UriForInclusion("Sales/2024", Table("Sales/2024", "Order/Lines")));
            Assert.Equal(new[] { "Sales/2024", "dbo.Order/Lines" }, new[] { option.DatabaseName, option.ObjectName });
        }

        [Fact]
        public void FileNameGenerator_GivesSafeUniqueNamesToUnsafeAndClashingNames()
        {
            // Colon, slash and bar are unsafe in file names, so each of these three names turns
            // into A_B or a_b.
            var objects = new List<DatabaseObject> { Table("Sales", "A:B"), Table("Sales", "A/B"), Table("Sales", "a|b") };
            DatabaseObjectNode database = DatabaseObjectNode.CreateTree("Sales", objects);

            FileNameGenerator.GiveUniqueNames(new TaggedNode(database), ".html", null);

            // The database node has one child, which holds the three table nodes.
            List<DatabaseObjectNode> tables = database.Nodes.Single().Nodes;
            // Clashes are resolved with _1 and _2 suffixes, and a_b also gets one, so a name that
            // differs only in case still counts as a clash. Ordinal order sorts capitals first.
            Assert.Equal(new[] { "A_B.html", "A_B_1.html", "a_b_2.html" }, tables.Select(node => node.Filename).OrderBy(name => name, StringComparer.Ordinal));
            Assert.Equal(3, tables.Select(node => node.FilePath).Distinct().Count());
            // Sanitize turns <, > and : into underscores and drops the trailing dot and space, so
            // a<b>:c. becomes a_b__c.
            Assert.Equal("a_b__c", FileNameSanitizer.Sanitize("a<b>:c. "));
        }

        [Fact]
        public void MarkdownRebuilder_WritesASectionWithItsTitleListAndEscapedText()
        {
            var builder = new ContentBuilder();
            // Begin and End nest like brackets: the title style opens and closes inside the
            // Properties section, and the list holds two runs.
            builder.Begin(Sections.Properties);
            builder.Begin(Style.SectionTitle);
            builder.AddRun("Properties");
            builder.End();
            builder.BeginList();
            builder.Add(builder.Run("owner_id"));
            builder.Add(builder.Run("total*2"));
            builder.EndList();
            builder.End();
            var writer = new StringWriter();

            // Renders the content, as the page index.md, into the writer.
            new MarkdownRebuilder("index.md", null).Produce(builder.ToContent(), writer);

            // The section title becomes a level-2 heading and each list item a dash line with
            // underscore and asterisk escaped by backslashes; the section ends with a horizontal
            // rule.
            Assert.Equal("## Properties\n\n- owner\\_id\n- total\\*2\n\n---\n\n", writer.ToString());
        }

        [Fact]
        public void HtmlPageStream_ProjectPageOfANewProject_RendersWithoutAServer()
        {
            using (var engine = new Engine())
            {
                var project = new SQLDocProject(false, null);

                // GET for the project URI with no headers, answered in-process without starting a
                // server.
                APIResponse response = engine.HtmlPageStream(project, new APIRequest(APIRequest.RequestMethod.GET, new Uri("http://sqldoc/project/"), null, new Dictionary<string, string>()));

                Assert.Equal(HttpStatusCode.OK, response.Status);
                Assert.Contains("New Project", response.Content);
                Assert.Contains("Project Description", response.Content);
            }
        }

        [Fact]
        public void WordProducer_StopsAtTheLicenceCheck()
        {
            // The output path is a unique temp folder that does not exist yet.
            var project = new SQLDocProject(false, null) { OutputStyle = OutputStyle.WordDocx, OutputPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) };
            var render = new RenderContext(false, DocumentationEngine.PathToResources, project, false, new ProjectNode(project), null, project.UriHelper);
            // The factory picks the producer from OutputStyle, which is WordDocx here.
            IProducer producer = ProducerFactory.GetProducer(render);

            // PreTask must throw before doing any work; the final check confirms that the output
            // folder was never created.
            var error = Assert.Throws<InvalidOperationException>(() => producer.PreTask(TaggedNode.BuildTreeFromNode(render.RootNode)));

            Assert.Contains("licence", error.Message);
            Assert.False(Directory.Exists(project.OutputPath));
        }
    }
}
