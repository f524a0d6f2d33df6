/*
 * Turns tagged content trees into one word-processing document, saved as DOCX or PDF, one database
 * object node at a time. PreTask loads the library licence, creates the document and its shared
 * DocumentBuilder, applies the styles, writes an optional cover page and a table of contents, and
 * removes any earlier output file. ProduceNode extracts each node's content and footer, and
 * ProduceExpandedContent passes them to Rebuild, which calls the handlers that the constructor
 * maps to tags with OnTag. The handlers all write through one builder whose font, paragraph and
 * cell formatting carry over from call to call, so most of them push and pop or clear that
 * formatting when they finish. PostTask fills in the document properties, can update fields to
 * populate the contents, and saves the file.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Words;
using Aspose.Words.Drawing;
using Aspose.Words.Saving;
using Aspose.Words.Tables;
using Section = Aspose.Words.Section;
using log4net;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Util;
using ZalriLio.SQLDoc.Engine.ContentRender.Extract;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Styling;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using ZalriLio.SQLDoc.Engine.ContentRender.ColourCoder;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML;

#endregion

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.Word
{
    internal class ProduceWord : ContentRebuilder, IProducer
    {
        /// <summary>
        /// Seed passed to Encrypt when PreTask reads the bundled licence resource.
        /// </summary>
        internal const int Key = 1980234692;

        private static readonly ILog log = LogManager.GetLogger("Engine.ProduceWord");

        /// <summary>
        /// Created in PreTask; ProduceNode, ProduceExpandedContent and PostTask all assume PreTask
        /// has already run.
        /// </summary>
        private Document m_Document;
        private DocumentBuilder m_Builder;

        /// <summary>
        /// The constructor overwrites this default with the project's paper size.
        /// </summary>
        private readonly PaperSize m_PaperSize = PaperSize.Letter;
        private readonly RenderContext m_Render;

        /// <summary>
        /// Nesting counter rather than a flag: DoScript raises and lowers it, so DoRun expands tabs
        /// whenever it runs inside at least one script block.
        /// </summary>
        private int m_ConvertTabsToSpaces;

        /// <summary>
        /// Set by ProduceExpandedContent; DoTitle uses it to name the bookmark for the node's
        /// title.
        /// </summary>
        private DatabaseObjectNode m_CurrentNode;
        /// <summary>
        /// Heading level from 1 to 6 that GetDepth computes; DoTitleName uses it to pick the
        /// heading style.
        /// </summary>
        private int m_Depth = 1;
        /// <summary>
        /// Set only by ProduceNode; DoTitle uses it to choose between a new page and a continuous
        /// section.
        /// </summary>
        private DatabaseObjectNode m_Node;
        /// <summary>
        /// Starts true so that only the first DoFooter call writes a footer.
        /// </summary>
        private bool m_PendingFooter = true;
        /// <summary>
        /// True only when the project has header text, which forces a header even if the
        /// breadcrumbs are empty.
        /// </summary>
        private bool m_PendingHeader;
        /// <summary>
        /// Rebuilt for each node from the current text width; DoTable reads column widths from it.
        /// </summary>
        private TableLayoutHeuristics m_TableLayout;

        public ProduceWord(RenderContext render)
        {
            m_Render = render;
            m_PaperSize = render.Project.PaperSize;
            m_PendingHeader = !String.IsNullOrEmpty(m_Render.Project.HeaderText);

            // Each registration maps a tag or style to the handler that writes it; the DoNothing
            // entries below make those tags produce no output in this format.
            OnTag(Tags.Run, DoRun);
            OnTag(Tagging.Style.SectionTitle, DoSectionTitle);
            OnTag(Tags.LinkSource, DoLinkSource);
            OnTag(Tags.LinkTarget, DoLinkTarget);
            OnTag(Tags.Table, DoTable);
            OnTag(Tags.Image, DoImage);
            OnTag(Tags.ScriptTag, DoSQLScriptTag);
            OnTag(Tagging.Style.SQLScript, DoScript);
            OnTag(Tagging.Style.Hexadecimal, DoHexadecimal);
            OnTag(Regions.Title, DoTitle);
            OnTag(Tags.TitleName, DoTitleName);
            OnTag(Regions.BreadCrumbs, DoBreadCrumbs);
            OnTag(Sections.Description, DoDescription);
            OnTag(Tags.List, DoList);
            OnTag(Tags.Footer, DoFooter);
            OnTag(Tagging.Style.DependencyList, DoDependencyList);
            OnTag(Tagging.Style.Description, DoDescriptionInTable);
            OnTag(Tags.Yes, DoYes);
            OnTag(Tags.No, DoNo);
            OnTag(Sections.QuickLinks, DoNothing);
            OnTag(Tags.HTMLSpecific, DoNothing);
            OnTag(Sections.ObjectTypes, DoNothing);
        }

        #region IProducer Members

        public void PreTask(Content content)
        {
            // Unique names are assigned across the whole tagged tree before any document setup,
            // with an empty prefix.
            FileNameGenerator.GiveUniqueNames((TaggedNode) content.Tagged, String.Empty, m_Render);
            PreTask();
        }

        public void ProduceNode(Content content)
        {
            var wrapper = (TaggedNode) content.Tagged;
            // The project node is skipped; its cover page and contents were already written in
            // PreTask.
            if (wrapper.Node is ProjectNode)
            {
                return;
            }
            // GetDepth throws ArgumentException for any tag that is not one of the six known
            // region kinds.
            m_Depth = GetDepth(content);
            var strategy = ExtractBase.New(m_Render, wrapper.Node);
            var everythingMinusFooter = strategy.GetContent();
            Content footer = strategy.GetFooter();
            // The footer is placed after the body in one group, so DoFooter runs once the body is
            // written; because of m_PendingFooter, only the first node's footer reaches the page.
            var expandedContent = Content.New(new TaggedBase(Tags.Group), everythingMinusFooter, footer);
            m_Node = wrapper.Node;
            ProduceExpandedContent(wrapper.Node, expandedContent);
        }

        public void PostTask(Content content)
        {
            // The properties are filled in only when no title has been set yet.
            if (string.IsNullOrEmpty(m_Document.BuiltInDocumentProperties.Title))
            {
                m_Document.BuiltInDocumentProperties.Title = m_Render.Project.Name;
                m_Document.BuiltInDocumentProperties.Author = m_Render.Project.Author;
                m_Document.BuiltInDocumentProperties.LastSavedBy = m_Render.Project.Author;
                m_Document.BuiltInDocumentProperties.NameOfApplication = "SQL Doc";
                m_Document.BuiltInDocumentProperties.RevisionNumber = 1;
                m_Document.BuiltInDocumentProperties.LastSavedTime = m_Render.Now;
            }

            try
            {
                if (m_Render.Project.GetBoolValue(ProjectOption.PopulateTOC))
                {
                    // Fills in field results, including the contents field inserted by DoTOC; this
                    // can use a lot of memory on large documents, so OutOfMemoryException is
                    // logged and then rethrown.
                    m_Document.UpdateFields();
                }
            }
            catch (OutOfMemoryException ex)
            {

                log.Error("Caught OOM exception while trying to generate TOC using UpdateFields", ex);
                log.Error("Consider disabling TOC generation in SQL Doc (can be fixed in Word using F9)");
                throw;
            }

            var entryFilePath = EntryFilePath();
            // Creates the output folder if it is missing, so the save below does not fail on a new
            // path.
            Directory.CreateDirectory(Path.GetDirectoryName(entryFilePath));
            // The temporary folder is handed to the save options and removed when the manager is
            // disposed after the save.
            using (var temporaryFileManager = new TemporaryFileManager())
            {
                var directoryInfo = temporaryFileManager.GetNewTempDirectory();
                var outputStyle = m_Render.Project.OutputStyle;
                // PDF output uses default PDF options; every other style gets OOXML options, with
                // transitional ISO 29500 compliance only for WordDocx.
                var saveOptions = outputStyle == OutputStyle.Pdf ? (SaveOptions) GetPdfSaveOptions() : GetWordSaveOptions(outputStyle);
                saveOptions.TempFolder = directoryInfo.FullName;
                m_Document.Save(entryFilePath, saveOptions);
            }
        }


        public string EntryFilePath()
        {
            return m_Render.PathToGenerateDocumentation;
        }

        #endregion

        public void PreTask()
        {
            License license = new License();
            // The licence has to be set before the Document is created. Encrypt with the same key
            // reverses the byte stream it produced, so the decoded bytes are read from memory.
            license.SetLicense(new MemoryStream(Encrypt(ProduceWord.Key, Properties.Resources.EncryptedAsposeWordsLicence)));
            m_Document = new Document();
            m_Builder = new DocumentBuilder(m_Document);
            m_Builder.PageSetup.PaperSize = m_PaperSize;

            WordStyles.initializeStyles(m_Document);

            // The cover page comes first so that the contents written by DoTOC follow it.
            if (m_Render.Project.IncludeCoverPage)
                DoCoverPage();

            DoTOC();
            try
            {
                // An existing output file is deleted up front so that a locked file is reported
                // before any rendering.
                if (File.Exists(m_Render.PathToGenerateDocumentation))
                {
                    File.Delete(m_Render.PathToGenerateDocumentation);
                }
            }
            catch (IOException exception)
            {
                var message = exception.Message;
                // Only an IOException whose message reads as a sharing violation is turned into
                // SQLDocFileAccessException; any other IOException is caught and ignored here.
                if (message.StartsWith("The process cannot access the file") && message.EndsWith(" because it is being used by another process."))
                {
                    throw new SQLDocFileAccessException(
                        string.Format("Could not access the file '{0}' because it is in use.  Close the document and try again.",
                                 m_Render.PathToGenerateDocumentation), exception); 
                }

            }
            
        }

        public void ProduceExpandedContent(DatabaseObjectNode node, Content expandedContent)
        {
            // Descriptions are moved before the paper size, table layout and current node are set
            // up for this node and its content is rebuilt.
            expandedContent = MoveDescriptions.ApplyTo(expandedContent);
            m_Builder.PageSetup.PaperSize = m_PaperSize;
            m_TableLayout = new TableLayoutHeuristics(GetTextWidth());
            m_CurrentNode = node;
            Rebuild(expandedContent);
        }

        /// <summary>
        /// XORs each byte with the next value from a Random seeded with the key, keeping only the
        /// low 8 bits. The same seed gives the same sequence, so running it twice with one key
        /// returns the input: for example, 0x41 with a value whose low byte is 0x0F becomes 0x4E,
        /// and then 0x41 again.
        /// </summary>
        internal static byte[] Encrypt(int key, byte[] text)
        {
            var random = new Random(key);
            var bytes = new byte[text.Length];
            for (var i = 0; i < text.Length; i++)
            {
                var num = (int) text[i];
                num ^= random.Next();
                bytes[i] = (byte) num;
            }
            return bytes;
        }

        /// <summary>
        /// Shrinks a shape to fit within maxHeight and keeps its aspect ratio, flooring the width.
        /// For example, height 96 and width 200 with a maximum of 48 give a scale of 0.5, height 48
        /// and width 100. Shapes that are already short enough are left unchanged.
        /// </summary>
        internal static void SetMaxHeight (ShapeBase shape, int maxHeight)
        {
            if (shape.Height <= maxHeight)
                return; // Already smaller than maxHeight

            double scaling = maxHeight / shape.Height;
            shape.Height = maxHeight;
            shape.Width = Math.Floor(scaling * shape.Width);
        }

        /// <summary>
        /// Maps a region tag to a heading depth from 1 (project) to 6 (object); folder and
        /// typed-list nodes share depth 5.
        /// </summary>
        internal static int GetDepth (Content content)
        {
            if (content.Tag == Regions.ProjectNode)
                return 1;
            if (content.Tag == Regions.ServerNode)
                return 2;
            if (content.Tag == Regions.DatabaseCollectionNode)
                return 3;
            if (content.Tag == Regions.DatabaseNode)
                return 4;
            if (content.Tag == Regions.TypedListNode || content.Tag == Regions.FolderNode)
                return 5;
            if (content.Tag == Regions.ObjectNode)
                return 6;
            throw new ArgumentException("Unknown node type");
        }

        private static OoxmlSaveOptions GetWordSaveOptions (OutputStyle outputStyle)
        {
            OoxmlSaveOptions wordOptions = new OoxmlSaveOptions();
            if (outputStyle == OutputStyle.WordDocx)
                wordOptions.Compliance = OoxmlCompliance.Iso29500_2008_Transitional;

            return wordOptions;
        }

        private static string GetNameFor (TaggedLink link)
        {
            return GetNameFor(link.Name, link.Node);
        }

        /// <summary>
        /// Without a node, leading "../" segments are removed and the path is converted to URL
        /// form. With a node, the node's file path plus an optional "_name" is hashed with SHA-1
        /// and Base64-encoded. The result is always 28 characters, which stays under Word's
        /// 40-character bookmark name limit. Link sources and targets both use this method, so
        /// their names match.
        /// </summary>
        private static string GetNameFor (string name, DatabaseObjectNode node)
        {
            string result;
            if (node == null)
            {
                result = name;
                while (result.StartsWith ("../"))
                    result = result.Substring (3);
                result = HTMLHelper.Path2URL (result);
            }
            else
            {
                result = node.FilePath;
                if (!String.IsNullOrEmpty (name))
                    result += "_" + name;

                using (SHA1 sha = SHA1.Create())
                    result = Convert.ToBase64String (sha.ComputeHash (Encoding.Default.GetBytes (result)));
            }

            return result;
        }

        /// <summary>
        /// Matches a lowercase letter or underscore followed by an uppercase letter, so a run of
        /// capitals such as "ABCDef" has no match.
        /// </summary>
        private static readonly Regex CamelCase = new Regex("([a-z_])([A-Z])", RegexOptions.Compiled);

        /// <summary>
        /// Puts U+001F between the two captured characters: "tableName" becomes "table" U+001F
        /// "Name", and "my_Col" becomes "my_" U+001F "Col".
        /// </summary>
        private static readonly string ReplaceString = "$1\u001f$2";

        private static string AddOptionalHyphensOnCamelCase(string text)
        {
            return CamelCase.Replace(text, ReplaceString);
        }

        private void DoCoverPage()
        {
            m_Builder.ParagraphFormat.StyleName = "Main Title";
            m_Builder.Writeln(m_Render.Project.Name);

            // The subtitle lists the names found two levels below the server node, joined with ",
            // ".
            var server = m_Render.RootNode.GetServerNode();

            m_Builder.ParagraphFormat.StyleName = "Sub Title";
            m_Builder.Writeln(CommaSeparatedListOfDatabases(server));

            m_Builder.ParagraphFormat.StyleName = "Normal";
            m_Builder.Writeln();

            var logoBytes = ResourceHelper.GetLogoBytes(m_Render.Project.GetOptionValue(ProjectOption.LogoUri), log);
            if (logoBytes != null)
            {
                const int logoMaxHeight = 48;
                // The logo is inserted at its natural size and then capped at 48 points high.
                SetMaxHeight(m_Builder.InsertImage(logoBytes), logoMaxHeight);
            }
            m_Builder.Writeln();
            m_Builder.Writeln();

            m_Builder.StartTable();

            WriteInformationToCoverPage("Server", server.ServerName);
            WriteInformationToCoverPage("Author", m_Render.Project.Author);
            WriteInformationToCoverPage("Created", m_Render.GetDate());
            WriteInformationToCoverPage("File Path", m_Render.PathToGenerateDocumentation);

            // The property table is drawn without borders, and a page break after the description
            // puts the contents on a new page.
            m_Builder.EndTable().SetBorders(LineStyle.None, 0, Color.Black);
            m_Builder.Writeln();
            m_Builder.Writeln(m_Render.Project.ProjectDescription);
            m_Builder.InsertBreak(BreakType.PageBreak);
        }

        /// <summary>
        /// Writes one two-cell row: the label in the cover-page property style, then the value,
        /// with null shown as empty.
        /// </summary>
        private void WriteInformationToCoverPage(string name, string value)
        {
            m_Builder.InsertCell();
            m_Builder.PushFont();
            m_Builder.Font.StyleName = "Cover Page Property";
            m_Builder.Write(name + "     ");
            m_Builder.PopFont();
            m_Builder.InsertCell();
            m_Builder.Write(value ?? String.Empty);
            m_Builder.EndRow();
        }

        private void DoTOC()
        {
            m_Builder.ParagraphFormat.StyleName = "Heading 1";
            m_Builder.Writeln("Table of Contents");
            m_Builder.ParagraphFormat.StyleName = "Normal";
            // The switches make the entries hyperlinks, hide page numbers in web layout and
            // include outline-level paragraphs; the field stays empty until PostTask updates
            // fields.
            m_Builder.InsertTableOfContents(@"\h \z \u");
        }

        private PdfSaveOptions GetPdfSaveOptions()
        {
            return new PdfSaveOptions();
        }

        private double GetTextWidth()
        { 
            // The paper size is reset first because the page width depends on it. For example, a
            // 612-point page with 72-point margins on each side gives 468.
            m_Builder.PageSetup.PaperSize = m_PaperSize;
            double pageWidth = m_Builder.PageSetup.PageWidth;
            double right = m_Builder.PageSetup.RightMargin;
            double left = m_Builder.PageSetup.LeftMargin;
            return pageWidth - (left + right);
        }

        private static string CommaSeparatedListOfDatabases(DatabaseObjectNode server)
        {
            var databaseNodes = server.Nodes.SelectMany(node => node.Nodes);
            var databaseNames = databaseNodes.Select(db => db.Name).ToArray();
            return string.Join(", ", databaseNames);
        }

        /// <summary>
        /// Each item is followed by Writeln so that it forms its own bulleted paragraph;
        /// RemoveNumbers ends the list so that later paragraphs are not bulleted.
        /// </summary>
        private void DoList(Content content)
        {
            m_Builder.ListFormat.ApplyBulletDefault();
            foreach (var item in content.Children)
            {
                DoListItem(item);
                m_Builder.Writeln();
            }
            m_Builder.ListFormat.RemoveNumbers();
        }

        private void DoListItem(Content content)
        {
            Rebuild(content);
        }

        private static void DoNothing(Content content)
        {
        }

        /// <summary>
        /// Wraps script content in a single shaded, bordered cell as wide as the text. The cell
        /// background is saved and restored afterwards so that later cells are not shaded.
        /// </summary>
        private void DoScript(Content content)
        {
            m_ConvertTabsToSpaces++;
            m_Builder.PushFont();
            m_Builder.Font.StyleName = "Script.Normal";
            var background = m_Builder.CellFormat.Shading.BackgroundPatternColor;
            m_Builder.CellFormat.Shading.BackgroundPatternColor = WordStyles.ScriptBoxBgColor;
            var table = m_Builder.StartTable();
            m_Builder.RowFormat.Borders.LineStyle = LineStyle.Single;
            m_Builder.RowFormat.Borders.Color = WordStyles.TableBorderColor;
            m_Builder.CellFormat.Width = GetTextWidth();
            m_Builder.InsertCell();
            Rebuild(content.Children);
            m_Builder.EndRow();
            table.LeftPadding = WordStyles.TableLeftPadding;
            m_Builder.EndTable();
            m_Builder.Writeln();
            m_Builder.CellFormat.Shading.BackgroundPatternColor = background;

            m_ConvertTabsToSpaces--;
            m_Builder.PopFont();
        }

        private void DoDescription(Content content)
        {
            m_Builder.PushFont();
            m_Builder.Font.StyleName = "Description";
            Rebuild(content.Children);

            m_Builder.PopFont();
        }

        private void DoDescriptionInTable(Content content)
        {
            m_Builder.PushFont();
            m_Builder.Font.StyleName = "DescriptionInTable";
            Rebuild(content.Children);

            m_Builder.PopFont();
        }

        private void DoBreadCrumbs(Content content)
        {
            DoHeader(content);
        }

        /// <summary>
        /// Writes a header when there are breadcrumbs, or once for pending header text. It moves to
        /// the current section's primary header, writes the breadcrumbs left-aligned and the header
        /// text right-aligned in a borderless table, then returns to the saved body paragraph.
        /// </summary>
        private void DoHeader(Content breadcrumbs)
        {
            if (breadcrumbs.Children.Count > 0 || m_PendingHeader)
            {
                m_PendingHeader = false;
                var paragraph = m_Builder.CurrentParagraph;

                m_Builder.MoveToHeaderFooter(HeaderFooterType.HeaderPrimary);

                m_Builder.StartTable();
                m_Builder.CellFormat.ClearFormatting();
                m_Builder.InsertCell();
                Rebuild(breadcrumbs.Children);
                m_Builder.CurrentParagraph.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                m_Builder.InsertCell();
                m_Builder.Write(m_Render.Project.HeaderText);
                m_Builder.CurrentParagraph.ParagraphFormat.Alignment = ParagraphAlignment.Right;
                m_Builder.EndRow();
                m_Builder.EndTable().SetBorders(LineStyle.None, 0, Color.Black);

                m_Builder.MoveTo(paragraph);
            }
        }

        private void DoSQLScriptTag(Content content)
        {
            // The character style comes from the script tag, so keywords, comments and similar
            // tokens each get their own style.
            var tag = (ScriptTag) content.Tag;
            m_Builder.PushFont();
            m_Builder.Font.StyleName = WordStyles.GetStyle(tag);
            Rebuild(content.Children);
            m_Builder.PopFont();
        }

        private void DoImage(Content content)
        {
            var image = (TaggedImage) content.Tagged;
            // Images are read from the Images folder under the resources path and inserted at 12
            // by 12 points; a missing file only logs a warning.
            string imagePath = Path.Combine(m_Render.PathToResources, Path.Combine("Images\\", image.ImageName));

            if (File.Exists(imagePath))
                m_Builder.InsertImage(imagePath, 12d, 12d);
            else
                log.Warn("Could not find image " + imagePath);
        }

        private void DoYes(Content content)
        {
            m_Builder.PushFont();
            m_Builder.Font.Color = Color.Green;
            m_Builder.Write ("True");
            // The paragraph style is reset to Normal after the coloured word is written.
            m_Builder.ParagraphFormat.StyleIdentifier = StyleIdentifier.Normal;
            m_Builder.PopFont();
        }

        private void DoNo(Content content)
        {
            m_Builder.PushFont();
            m_Builder.Font.Color = Color.Red;
            m_Builder.Write("False");
            m_Builder.ParagraphFormat.StyleIdentifier = StyleIdentifier.Normal;
            m_Builder.PopFont();
        }

        private void DoTable(Content content)
        {
            var rows = content.Children;
            var count = rows.Count;

            var table = m_Builder.StartTable();
            // Tracks the shading of the previous row for alternating colours, starting from
            // whatever background the builder already has.
            var rowBackground = m_Builder.CellFormat.Shading.BackgroundPatternColor;
            if (count > 0)
            {
                var tableBackground = m_Builder.CellFormat.Shading.BackgroundPatternColor;
                // Widths are indexed by cell position, so each row's cells are sized by column.
                var columnSizes = m_TableLayout.GetColumnSizes(content);
                for (var rowN = 0; rowN < rows.Count; rowN++)
                {
                    var isSpanning = (rows[rowN].Tag == Tags.SpanningRow);
                    var isHeading = (rows[rowN].Tag == Tags.HeaderRow);

                    m_Builder.PushFont();
                    m_Builder.RowFormat.Borders.LineStyle = LineStyle.Single;
                    m_Builder.RowFormat.Borders.Color = WordStyles.TableBorderColor;
                    m_Builder.RowFormat.Borders.Vertical.Color = WordStyles.TableVerticalDividerColor;
                    m_Builder.RowFormat.Borders.Horizontal.Color = WordStyles.TableHorizontalDividerColor;
                    // A header row sets the background to the header colour. The next ordinary row
                    // then gets RowB, and the rows after it alternate A and B: header, B, A, B.
                    if (isHeading)
                    {
                        m_Builder.Font.StyleName = "Table - Header";
                        rowBackground = WordStyles.HeaderRowBgColor;
                        m_Builder.CellFormat.VerticalAlignment = CellVerticalAlignment.Bottom;
                    }
                    else
                    {
                        m_Builder.Font.StyleName = "Table - Default";
                        // Spanning rows reuse the previous row's colour and do not advance the
                        // alternation.
                        if (!isSpanning)
                            rowBackground = rowBackground == WordStyles.RowBBgColor ? WordStyles.RowABgColor : WordStyles.RowBBgColor;
                    }
                    
                    m_Builder.CellFormat.Shading.BackgroundPatternColor = rowBackground;

                    for (var cellN = 0; cellN < rows[rowN].Children.Count; cellN++)
                    {
                        m_Builder.InsertCell();
                        m_Builder.ParagraphFormat.ClearFormatting();
                        m_Builder.CellFormat.Width = columnSizes[cellN];
                        m_Builder.ParagraphFormat.ClearFormatting();
                        // Every row except the last is kept with the next one, so Word tries not
                        // to split the table across pages.
                        m_Builder.ParagraphFormat.KeepWithNext = rowN < rows.Count - 1;
                        if (isSpanning)
                        {
                            // A spanning row merges all of its cells into the first one and
                            // indents that cell's text by 10 points.
                            m_Builder.CellFormat.HorizontalMerge = cellN == 0 ? CellMerge.First : CellMerge.Previous;
                            m_Builder.ParagraphFormat.LeftIndent = 10;
                        }

                        Rebuild(rows[rowN].Children[cellN]);
                    }
                    m_Builder.PopFont();
                    m_Builder.EndRow();
                    // Cell formatting is cleared after each row so that merges and widths do not
                    // carry into the next row or table.
                    m_Builder.CellFormat.ClearFormatting();
                }
                m_Builder.CellFormat.Shading.BackgroundPatternColor = tableBackground;
                table.LeftPadding = WordStyles.TableLeftPadding;
            }

            m_Builder.RowFormat.ClearFormatting();
            table.TextWrapping = TextWrapping.Around;
            m_Builder.EndTable();

            m_Builder.ParagraphFormat.ClearFormatting();

            // The empty paragraph keeps two tables that follow each other from merging.
            m_Builder.Writeln();
        }

        private void DoLinkTarget(Content content)
        {
            // Starts a bookmark with the same name GetNameFor gives matching link sources, so
            // internal hyperlinks resolve to this spot.
            var bookmarkName = GetNameFor((LinkTarget) content.Tagged);
            m_Builder.StartBookmark(bookmarkName);
            Rebuild(content.Children);
            m_Builder.EndBookmark(bookmarkName);
        }

        private void DoLinkSource(Content content)
        {
            m_Builder.PushFont();
            var tagged = (LinkSource) content.Tagged;
            var href = GetNameFor(tagged);
            // When the first child is a run, its text becomes the hyperlink caption and any later
            // children are written after the link; otherwise every child is written as plain
            // content with no hyperlink.
            if (content.Children[0].Tagged is TaggedRun)
            {
                var caption = ((TaggedRun) content.Children[0].Tagged).Text;
                caption = AddOptionalHyphensOnCamelCase(caption);
                // The target is a bookmark name unless the tag is LinkSourceExternal, in which
                // case it is used as a URL.
                m_Builder.InsertHyperlink(caption, href, !ReferenceEquals(tagged.Tag, Tags.LinkSourceExternal));
                for (var i = 1; i < content.Children.Count; ++i)
                    Rebuild(content.Children[i]);
            }
            else
            {
                Rebuild(content.Children);
            }
            m_Builder.PopFont();
        }

        private void DoSectionTitle(Content content)
        {
            // A new paragraph is started only when the builder is mid-paragraph, so the title
            // style does not restyle text already written.
            if (!m_Builder.IsAtStartOfParagraph)
                m_Builder.InsertParagraph();
            m_Builder.Font.ClearFormatting();
            m_Builder.ParagraphFormat.StyleName = "Block Title Paragraph";
            Rebuild(content.Children);
            m_Builder.Writeln();
            m_Builder.Font.ClearFormatting();
            m_Builder.ParagraphFormat.ClearFormatting();
        }

        private void DoRun(Content content)
        {
            var text = ((TaggedRun) content.Tagged).Text;
            text = AddOptionalHyphensOnCamelCase(text);
            if (m_ConvertTabsToSpaces > 0)
            {
                // Tabs become four spaces only inside script blocks; camel-case hyphenation
                // applies to every run.
                text = text.Replace("\t", "    ");
            }
            m_Builder.Write(text);
        }

        private void DoHexadecimal(Content content)
        {
            m_Builder.PushFont();
            m_Builder.Font.StyleName = "Script.Normal";
            foreach (var c in content.Children)
            {
                var text = ((TaggedRun) c.Tagged).Text;
                // Long hex strings get a break point every four characters so that they can wrap
                // in narrow table cells.
                text = InsertOptionalBreaks(text, 4);
                m_Builder.Write(text);
            }
            m_Builder.PopFont();
        }

        private static string InsertOptionalBreaks(string input, int charsPerOptionalBreak)
        {
            const char zeroWidthNonJoiner = '\u200C';
            
            // Ceiling division: a length of 10 with 4 characters per bucket gives (10+3)/4 = 3
            // buckets of 4, 4 and 2 characters. An empty input gives no buckets and returns an
            // empty string.
            var bucketCount = (input.Length + charsPerOptionalBreak - 1) / charsPerOptionalBreak;
            IEnumerable<string> bucketStrings = Enumerable.Range(0, bucketCount).Select(x => input.Substring(x*charsPerOptionalBreak, Math.Min(charsPerOptionalBreak, input.Length - x*charsPerOptionalBreak)));
            return String.Join(zeroWidthNonJoiner.ToString(), bucketStrings);
        }

        private void DoTitle(Content content)
        {
            var section = new Section(m_Builder.Document);
            // Each title opens a new section so that its header can differ. Database role object
            // nodes continue on the same page after four blank lines; every other node starts a
            // new page.
            section.PageSetup.SectionStart = ShouldTakeNewPage(m_Node) ? SectionStart.NewPage : SectionStart.Continuous;
            m_Builder.Document.Sections.Add(section);
            m_Builder.MoveToSection(m_Builder.Document.Sections.Count - 1);
            if (!ShouldTakeNewPage(m_Node))
            {
                 m_Builder.Writeln ();
                 m_Builder.Writeln ();
                 m_Builder.Writeln ();
                 m_Builder.Writeln ();
            }
            section.PageSetup.PaperSize = m_PaperSize;

            var background = m_Builder.CellFormat.Shading.BackgroundPatternColor;
            m_Builder.CellFormat.Shading.BackgroundPatternColor = WordStyles.TitleBoxBgColor;
            var table = m_Builder.StartTable();
            m_Builder.CellFormat.Width = GetTextWidth();
            m_Builder.InsertCell();

            // Header text is left out of the title box because DoHeader writes it into the page
            // header.
            var children = content.Children.Where(c => !ReferenceEquals(c.Tag, Regions.HeaderText)).ToList();

            if (m_CurrentNode != null)
            {
                //Each object is its own section so it gets its own page header
                var bookmarkName = GetNameFor(null, m_CurrentNode);
                m_Builder.StartBookmark(bookmarkName);
                Rebuild(children);
                m_Builder.EndBookmark(bookmarkName);
            }
            else
            {
                Rebuild(children);
            }

            m_Builder.EndRow();
            table.LeftPadding = WordStyles.TableLeftPadding;
            m_Builder.EndTable();
            // Keep-with-next is set so that the title box stays on the same page as the content
            // that follows it.
            m_Builder.ParagraphFormat.KeepWithNext = true;
            m_Builder.Writeln();
            m_Builder.CellFormat.Shading.BackgroundPatternColor = background;
            m_Builder.ParagraphFormat.KeepWithNext = true;
        }

        private bool ShouldTakeNewPage(DatabaseObjectNode node)
        {
            // Returns false only for an ObjectNode whose type is Role_Database.
            return (node == null || node.ObjectType != SQLDocObjectType.Role_Database || !(node is ObjectNode));
        }

        private void DoTitleName(Content content)
        {
            // The heading style follows the node's depth, so the contents field can pick these
            // titles up at their level.
            m_Builder.ParagraphFormat.StyleIdentifier = GetHeadingStyle(m_Depth);
            Rebuild(content.Children);
            m_Builder.Writeln();
            m_Builder.ParagraphFormat.ClearFormatting();
        }

        private static StyleIdentifier GetHeadingStyle(int level)
        {
            // Depth 1 maps to index 0, so WordStyles.Headings needs at least six entries for
            // object nodes.
            return WordStyles.Headings[level - 1];
        }

        private void DoDependencyList(Content content)
        {
            foreach (var c in content.Children)
            {
                Rebuild(c);
                m_Builder.Writeln();
            }
        }

        private void DoFooter(Content content)
        {
            if (m_PendingFooter)
            {
                m_PendingFooter = false;
                var paragraph = m_Builder.CurrentParagraph;

                m_Builder.MoveToHeaderFooter(HeaderFooterType.FooterPrimary);

                m_Builder.StartTable();
                m_Builder.CellFormat.ClearFormatting();
                m_Builder.InsertCell();
                if (!string.IsNullOrEmpty(m_Render.Project.Author))
                {
                    m_Builder.Write("Author: " + m_Render.Project.Author);
                }
                m_Builder.CurrentParagraph.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                // The one-third width stays on the builder's cell format for the next cells too,
                // and is reset to Auto after the table so that later tables are not affected.
                m_Builder.CellFormat.Width = GetTextWidth() / 3;
                m_Builder.CellFormat.PreferredWidth = Aspose.Words.Tables.PreferredWidth.FromPoints(m_Builder.CellFormat.Width);

                m_Builder.InsertCell();
                m_Builder.Write(m_Render.Project.Copyright);
                m_Builder.CurrentParagraph.ParagraphFormat.Alignment = ParagraphAlignment.Center;

                m_Builder.InsertCell();
                m_Builder.Write("Page ");
                m_Builder.InsertField("PAGE", "PAGE");
                m_Builder.Write(" of ");
                // "COUNT" is only the placeholder shown until the NUMPAGES field is updated.
                m_Builder.InsertField("NUMPAGES", "COUNT");
                m_Builder.CurrentParagraph.ParagraphFormat.Alignment = ParagraphAlignment.Right;
                m_Builder.EndRow();
                m_Builder.EndTable().SetBorders(LineStyle.None, 0, Color.Black);
                m_Builder.CellFormat.PreferredWidth = Aspose.Words.Tables.PreferredWidth.Auto;
                
                m_Builder.MoveTo(paragraph);
            }
        }
    }
}
