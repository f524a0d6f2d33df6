/*
 * Converts a tagged content tree into HTML by registering one handler per tag with a Rebuilder and
 * letting each handler emit elements through the inherited Begin/Add/End builder calls, recursing
 * into children via Rebuild. Apply rebuilds the input and then wraps the result in two nested
 * divs. Title and footer regions are passed to two nested builders that first collect named
 * sub-regions through their own Rebuilder, lay them out in a fixed div structure, and hand the
 * result back to be rebuilt by the outer handlers. Option summary tables are grouped into
 * header/child sections and rendered as nested divs whose data-toggles and data-toggledby
 * attributes chain collapse ids down the levels. ScopedDiv pairs each Begin with an End through
 * using blocks, and a tab index counter is shared by every handler of one instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    /// <summary>
    /// Handlers write into the inherited builder, so within each handler the Begin and End calls
    /// must stay balanced or later output lands in the wrong element.
    /// </summary>
    internal class ReformHTML : HTMLContentBuilder
    {
        private readonly string m_PathToResources;
        private readonly string m_PathToRoot;
        private readonly Transform.Rebuilder m_Rebuilder;
        private readonly RenderContext m_RenderContext;
        /// <summary>
        /// Starts at 1 and is advanced by GetTabIndex for each editable description and section
        /// toggle, so those controls get tabindex 1, 2, 3 and so on in the order they are rendered.
        /// </summary>
        private int m_TabIndex = 1;

        /// <summary>
        /// Every handler is registered here, before the public constructor sets the fields; the
        /// handlers read those fields only when invoked later, so the order is harmless. Several
        /// tags share one output: Tick, TickCross and Cross all become div.tick, and SQLScript and
        /// SQLScriptEncrypted both become div#sqlScript.
        /// </summary>
        private ReformHTML()
        {
            m_Rebuilder = new Transform.Rebuilder(this);
            m_Rebuilder.OnTag(Tags.LinkSource, MakeLinkSource);
            m_Rebuilder.OnTag(Tags.LinkTarget, MakeLinkTarget);
            m_Rebuilder.OnTag(Tags.List, MakeList);
            m_Rebuilder.OnTag(Style.DependencyList, MakeDependencyList);
            // MakeDivFn captures the attribute array in a closure, so the same name/value pairs
            // are used on every matching node.
            m_Rebuilder.OnTag(Regions.Wrapper, MakeDivFn(new[] {"class", "wrap"}));
            // Mapping to DoNothing drops the region together with all its children from the
            // output.
            m_Rebuilder.OnTag(Regions.QuickLinks, DoNothing);
            m_Rebuilder.OnTag(Regions.Title, MakeTitle);
            m_Rebuilder.OnTag(Tags.Table, MakeTable);
            m_Rebuilder.OnTag(Tags.OptionsSummaryTable, MakeOptionsSummaryTable);
            m_Rebuilder.OnTag(Tags.Code, MakeCode);
            m_Rebuilder.OnTag(Tags.Image, MakeImage);
            m_Rebuilder.OnTag(Tags.HTMLImage, MakeHTMLImage);
            m_Rebuilder.OnTag(Tags.Section, MakeSection);
            m_Rebuilder.OnTag(Style.SectionTitle, MakeSectionTitle);
            m_Rebuilder.OnTag(Style.SectionContents, MakeSectionContents);
            m_Rebuilder.OnTag(Style.SQLScript, MakeDivFn(new[] {"id", "sqlScript"}));
            m_Rebuilder.OnTag(Style.SQLScriptEncrypted, MakeDivFn(new[] {"id", "sqlScript"}));
            m_Rebuilder.OnTag(Style.Hexadecimal, MakeDivFn(new[] {"class", "hexadecimal"}));
            m_Rebuilder.OnTag(Tags.ScriptTag, DoSQLScriptTag);
            m_Rebuilder.OnTag(Tags.Footer, MakeFooter);
            m_Rebuilder.OnTag(Tags.NotInPreview, MakeDivFn(new[] {"class", "notinpreview"}));
            m_Rebuilder.OnTag(Tags.EditIcon, DoEditIcon);
            m_Rebuilder.OnTag(Tags.EditableDescription, MakeEditableDescription);
            m_Rebuilder.OnTag(Regions.ProjectAuthor, MakeDivFn(new[] {"id", "projectauthor"}));
            m_Rebuilder.OnTag(Tags.DateDropdown, MakeDateDropdown);
            m_Rebuilder.OnTag(Tags.BreadcrumbToggle, MakeBreadcrumbToggle);
            m_Rebuilder.OnTag(Tags.SectionToggle, MakeSectionToggle);
            m_Rebuilder.OnTag(Style.Tick, MakeDivFn(new[] {"class", "tick"}));
            m_Rebuilder.OnTag(Style.TickCross, MakeDivFn(new[] {"class", "tick"}));
            m_Rebuilder.OnTag(Style.Cross, MakeDivFn(new[] {"class", "tick"}));
            m_Rebuilder.OnTag(Regions.ProjectContents, MakeDivFn(new[] {"id", "projectContents", "class", "row"}));
            m_Rebuilder.OnTag(Regions.ProjectLogo, MakeLogo);
            m_Rebuilder.OnTag(Regions.ProjectDescription,
                              MakeDivFn(new[] {"id", "pageDescription", "class", "projectDescription col-sm-10"}));
            m_Rebuilder.OnTag(Tags.Yes, DoYes);
            m_Rebuilder.OnTag(Tags.No, DoNo);
        }

        /// <summary>
        /// Chains to the private constructor so the tag handlers exist before the context and paths
        /// are stored.
        /// </summary>
        public ReformHTML(RenderContext renderContext, string pathToResources, string pathToRoot) : this()
        {
            m_RenderContext = renderContext;
            m_PathToResources = pathToResources;
            m_PathToRoot = pathToRoot;
        }

        /// <summary>
        /// Produces div#wrap &gt; div#container &gt; rebuilt content; the inner builder output is
        /// taken first so it can be nested twice.
        /// </summary>
        public Content Apply(params Content[] contents)
        {
            Rebuild(contents);
            var inner = ToContent();

            Begin(Elements.DIV, new[] {"id", "container"});
            Add(inner);
            // GetEnd closes the container div begun just above and yields it as Content, which is
            // then added inside the new wrap div.
            Content withContainer = GetEnd();

            Begin(Elements.DIV, new[] {"id", "wrap"});
            Add(withContainer);

            return GetEnd();
        }

        /// <summary>
        /// Same conversion as Apply but without the container and wrap divs.
        /// </summary>
        public Content MakeHTML(Content content)
        {
            Rebuild(content);
            return ToContent();
        }

        /// <summary>
        /// Supplies the tail of the tooltip on the not-inherited image, e.g. Database gives "It
        /// overrides the database-level option."; a null level means the value falls back to "the
        /// default value".
        /// </summary>
        internal static string GetInheritanceLevelText(OptionLevel? optionLevelOfInherited)
        {
            if (!optionLevelOfInherited.HasValue)
            {
                return "the default value";
            }
            switch (optionLevelOfInherited.Value)
            {
                case OptionLevel.Project:
                    return "the project-level option";
                case OptionLevel.DatabaseCollection:
                    return "the databases-level option";
                case OptionLevel.Database:
                    return "the database-level option";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Pairs each header row with the child rows of the table in the row that follows it. Trace
        /// for rows [H1, T1 (table with a, b), H2, H3]: H1 becomes lastHeader, T1 holds a table so
        /// H1 maps to [a, b] and lastHeader resets, H2 becomes lastHeader, H3 has no table so H2
        /// maps to [] and H3 becomes lastHeader, and after the loop H3 maps to []. Every row needs
        /// at least one child, and Dictionary.Add throws if the same key row is added twice.
        /// </summary>
        private static Dictionary<Content, IList<Content>> GatherIntoTopLevelSections(IList<Content> allRows)
        {
            var returnObj = new Dictionary<Content, IList<Content>>();
            Content lastHeader = null;
            foreach (Content row in allRows)
            {
                if (lastHeader != null)
                {
                    // Because we're using a CollapsingTable, each "row" should consist of a header row with a table inside it, containing child rows.
                    if (!row.Children[0].Tag.IsA(Tags.Table))
                    {
                        returnObj.Add(lastHeader, new List<Content>());
                    }
                    else
                    {
                        returnObj.Add(lastHeader, row.Children[0].Children);
                        lastHeader = null;
                        continue;
                    }
                }
                lastHeader = row;
            }
            if (lastHeader != null)
            {
                returnObj.Add(lastHeader, new List<Content>());
            }
            return returnObj;
        }

        /// <summary>
        /// With no collapsing tag the row gets no attributes. Otherwise, for Controls ["a", "b"]
        /// and IsControlledBy ["p"], the row gets data-toggles "a b" and data-toggledby "p", plus
        /// class "clickable" only when it can expand.
        /// </summary>
        private static string[] GetRowAttributes(TaggedCollapsingTableRow collapsingTableRow, bool canExpand)
        {
            var rowAttributes = new string[] {};
            if (collapsingTableRow != null)
            {
                rowAttributes = new[]
                                    {
                                        "data-toggles",
                                        string.Join(" ", collapsingTableRow.Controls),
                                        "data-toggledby",
                                        string.Join(" ", collapsingTableRow.IsControlledBy)
                                    };
                if (canExpand)
                {
                    rowAttributes = rowAttributes.Concat(new[] {"class", "clickable"}).ToArray();
                }
            }
            return rowAttributes;
        }

        /// <summary>
        /// Only top-level rows put their own Controls into data-toggles; nested rows rely on the
        /// compound ids in extraControls. The class grows from "row tablerow" to "row tablerow
        /// clickable header" for an expandable top-level row.
        /// </summary>
        private static string[] GetOptionSummaryRowAttributes(TaggedCollapsingTableRow collapsingTableRow,
                                                              bool canExpand, string[] extraControls,
                                                              string[] extraControlledBy, bool isTopLevel)
        {
            string classList = "row tablerow";
            string controls = "";
            string controlledBy = "";
            if (collapsingTableRow != null)
            {
                if (isTopLevel)
                {
                    controls = string.Join(" ", collapsingTableRow.Controls);
                }
                controlledBy = string.Join(" ", collapsingTableRow.IsControlledBy);
                if (canExpand)
                {
                    classList += " clickable";
                    if (isTopLevel)
                    {
                        classList += " header";
                    }
                }
            }
            // Extra ids are appended after a space even when the base string is empty, so controls
            // "" with extras ["g1-g2"] becomes " g1-g2"; both arrays must be non-null because Any
            // is called on them.
            if (extraControls.Any())
            {
                controls = controls + " " + string.Join(" ", extraControls);
            }
            if (extraControlledBy.Any())
            {
                controlledBy = controlledBy + " " + string.Join(" ", extraControlledBy);
            }
            return new[] {"data-toggles", controls, "data-toggledby", controlledBy, "class", classList};
        }

        /// <summary>
        /// Registered for tags whose subtree should produce no output at all.
        /// </summary>
        private void DoNothing(Content content)
        {
        }

        private void Rebuild(IList<Content> contents)
        {
            m_Rebuilder.Rebuild(contents);
        }

        private void Rebuild(Content content)
        {
            m_Rebuilder.Rebuild(content);
        }

        private void MakeList(Content content)
        {
            MakeList(content, "class", "list-no-dots");
        }

        /// <summary>
        /// ReformTitle lays out the title sub-regions, and the result is rebuilt here so any tags
        /// inside it, such as links, are converted by this class's handlers.
        /// </summary>
        private void MakeTitle(Content content)
        {
            var reform = new ReformTitle(m_RenderContext, m_PathToResources, m_PathToRoot);
            m_Rebuilder.Rebuild(reform.Apply(content.Children));
        }

        /// <summary>
        /// Same two-step pattern as MakeTitle; the footer's custom text comes back tagged as
        /// ProjectAuthor, so this rebuilder wraps it in div#projectauthor.
        /// </summary>
        private void MakeFooter(Content content)
        {
            var reform = new ReformFooter(m_RenderContext, m_PathToResources, m_PathToRoot);
            m_Rebuilder.Rebuild(reform.Apply(content.Children));
        }

        /// <summary>
        /// Each child becomes one li, with a space run after each item; attrs are name/value pairs
        /// applied to the ul.
        /// </summary>
        private void MakeList(Content content, params string[] attrs)
        {
            Begin(Elements.UL, attrs);
            foreach (Content listItem in content.Children)
            {
                Begin(Elements.LI);
                Rebuild(listItem);
                End();
                AddRun(" ");
            }
            End();
        }

        private void MakeDependencyList(Content content)
        {
            MakeList(content, "class", "DependencyList");
        }

        private void MakeQuickLinksList(Content content)
        {
            MakeList(content, "class", "QuickLinks");
        }

        private void MakeLinkSource(Content content)
        {
            MakeLink(content, "href");
        }

        private void MakeLinkTarget(Content content)
        {
            MakeLink(content, "name");
        }

        /// <summary>
        /// With a node, the URL is the node's absolute URI in preview, otherwise the node's file
        /// path combined with the root path. A non-empty link name overrides that URL: a name
        /// anchor uses the bare name, while an href uses an in-page fragment, e.g. "cols" becomes
        /// "#cols". Without a node, the link name itself is converted as a path. A title attribute
        /// is added only when the tag has a non-empty title.
        /// </summary>
        private void MakeLink(Content content, string anchorAttr)
        {
            var linkTag = (TaggedLink) content.Tagged;
            DatabaseObjectNode node = linkTag.Node;
            string linkName = linkTag.Name;

            string url;
            if (node != null)
            {
                // The render context may be null here, in which case the file-path form is used; a
                // null FilePath is treated as empty, so the link points at the root path itself.
                url = (m_RenderContext != null && m_RenderContext.IsPreview) ?
                    m_RenderContext.UriHelper.UriForObject(node).AbsoluteUri :
                    HTMLHelper.Path2URL(Path.Combine(m_PathToRoot, node.FilePath??""));
                if (!string.IsNullOrEmpty(linkName))
                {
                    if (anchorAttr == "name")
                    {
                        url = linkName;
                    }
                    else
                    {
                        url = "#" + linkName;
                    }
                }
                else if ((m_RenderContext == null || !m_RenderContext.IsPreview) &&
                         (!node.IsIncluded || node is ObjectTree.FolderNode))
                {
                    // Strip the link if the object isn't included, or if it's a folder.
                    Rebuild(content.Children);
                    return;
                }
            }
            else
            {
                url = HTMLHelper.Path2URL(linkName);
            }
            if (!string.IsNullOrEmpty(linkTag.Title))
            {
                Begin(ElementTag(Elements.A, anchorAttr, url, "title", linkTag.Title));
            }
            else
            {
                Begin(ElementTag(Elements.A, anchorAttr, url));
            }
            Rebuild(content.Children);
            End();
        }

        /// <summary>
        /// The tbody is emitted only when there is at least one row; a HeaderRow tag turns every
        /// cell of that row into th instead of td.
        /// </summary>
        private void MakeTable(Content content)
        {
            IList<Content> rows = content.Children;
            int rowCount = rows.Count;

            Begin(Elements.TABLE, new[] {"cellspacing", "1", "border", "0", "class", "dataTable table-hover"});
            if (rowCount > 0)
            {
                Begin(Elements.TBODY);
                foreach (Content row in rows)
                {
                    MakeRow(row.Tag.IsA(Tags.HeaderRow), row);
                }
                End();
            }
            End();
        }

        /// <summary>
        /// Renders option summaries as nested divs rather than a table element, after grouping the
        /// rows into headers and their child rows.
        /// </summary>
        private void MakeOptionsSummaryTable(Content content)
        {
            IList<Content> rows = content.Children;
            using (new ScopedDiv(this, null, "container table"))
            {
                if (rows.Any())
                {
                    MakeOptionSummaryRows(GatherIntoTopLevelSections(rows));
                }
            }
        }

        /// <summary>
        /// Renders each header group at the given nesting depth, passing along the ids that control
        /// this level.
        /// </summary>
        private void MakeOptionSummaryRows(Dictionary<Content, IList<Content>> rowGroups, int indent = 0,
                                           string[] extraControlledBy = null)
        {
            foreach (var keyValuePair in rowGroups)
            {
                MakeOptionSummaryRowGroup(keyValuePair.Key, keyValuePair.Value, indent, extraControlledBy);
            }
        }

        /// <summary>
        /// Builds compound collapse ids so a header can toggle every descendant level. Trace: a top
        /// header with Controls ["g1"] has a child header with Controls ["g2"] that itself has
        /// children. The top row gets data-toggles "g1 g1-g2" and passes ["g1"] down. The child row
        /// gets data-toggles " g1-g2", and its children receive data-toggledby ending "g1 g1-g2",
        /// so either row can collapse them.
        /// </summary>
        private void MakeOptionSummaryRowGroup(Content headerRow, IList<Content> childRows, int indent = 0,
                                               string[] extraControlledBy = null)
        {
            extraControlledBy = extraControlledBy ?? new string[] {};
            Dictionary<Content, IList<Content>> childHeaders = GatherIntoTopLevelSections(childRows);
            var controlsSuffixes = new List<string>();
            // Only child headers that have child rows of their own contribute suffixes; their tags
            // are cast directly, so they must be TaggedCollapsingTableRow.
            foreach (var childRow in childHeaders)
            {
                if (childRow.Value.Any())
                {
                    var collapsingTableRow = (TaggedCollapsingTableRow) childRow.Key.Tagged;
                    controlsSuffixes.AddRange(collapsingTableRow.Controls);
                }
            }
            var collapsingTag = headerRow.Tagged as TaggedCollapsingTableRow;
            var extraControls = new string[] {};
            bool canExpand = false;
            if (collapsingTag != null)
            {
                // The first part pairs each own control c with each child suffix s as "c-s". The
                // second part pairs each inherited id p with each own control c as "p-c"; in the
                // lambda the names are swapped, so suf is the control and pre is the inherited id.
                extraControls =
                    collapsingTag.Controls.SelectMany(_ => controlsSuffixes, (pre, suf) => pre + "-" + suf).Concat(
                        collapsingTag.Controls.SelectMany(_ => extraControlledBy, (suf, pre) => pre + "-" + suf))
                        .ToArray();
                // A header is expandable only when it has at least one control id of its own.
                canExpand = collapsingTag.Controls.Any();
            }

            var controlAttrs = GetOptionSummaryRowAttributes(collapsingTag, canExpand, extraControls, extraControlledBy,
                                                             (indent == 0));
            IList<Content> rowContent = headerRow.Children;
            using (new ScopedDiv(this, null, null, controlAttrs))
            {
                // A header row must have at least two children: the first goes into the wide cell
                // with the indent spacers and icon, the second into the narrow cell, and any
                // further children are not rendered.
                Content first = rowContent[0];
                Content last = rowContent[1];
                using (new ScopedDiv(this, null, "col-xs-10 tablecell"))
                {
                    // One spacer div per nesting level, so a row at indent 2 starts with two
                    // indent divs.
                    for (int i = 0; i < indent; i++)
                    {
                        Add(new Element(Elements.DIV, "class", "indent"));
                    }
                    if (collapsingTag != null &&  canExpand)
                    {
                        AddExpandCollapse(canExpand, useSmallIcons: true);
                    }
                    Rebuild(first);
                }
                using (new ScopedDiv(this, null, "col-xs-2 tablecell"))
                {
                    Rebuild(last);
                }
            }

            // Children inherit the ids that can hide them. When inherited ids exist, this header's
            // compound "p-c" ids are added; otherwise the header's own controls are added, e.g. a
            // top header ["g1"] passes ["g1"].
            string[] childExtraControlledBy = extraControlledBy;
            if (collapsingTag != null)
            {
                var controlledBy =
                    collapsingTag.Controls.SelectMany(_ => extraControlledBy, (suf, pre) => pre + "-" + suf).ToArray();
                if (controlledBy.Any())
                {
                    childExtraControlledBy = childExtraControlledBy.Concat(controlledBy).ToArray();
                }
                else
                {
                    childExtraControlledBy = childExtraControlledBy.Concat(collapsingTag.Controls).ToArray();
                }
            }

            // Recursion stops when childHeaders is empty, because the loop in
            // MakeOptionSummaryRows then does nothing.
            MakeOptionSummaryRows(childHeaders, indent + 1, childExtraControlledBy);
        }

        /// <summary>
        /// Only the first cell gets the expandCollapse div, and only for collapsing rows; a
        /// collapsing row without controls still gets that div, just without images.
        /// </summary>
        private void MakeRow(bool isHeader, Content rowContent)
        {
            var collapsingTableRow = rowContent.Tagged as TaggedCollapsingTableRow;
            bool canExpand = collapsingTableRow != null && collapsingTableRow.Controls.Any();

            string[] rowAttributes = GetRowAttributes(collapsingTableRow, canExpand);

            var elem = new Element(isHeader ? Elements.TH : Elements.TD);
            Begin(Elements.TR, rowAttributes);
            bool firstCell = true;
            foreach (Content cell in rowContent.Children)
            {
                Begin(elem);
                if (firstCell)
                {
                    if (collapsingTableRow != null)
                    {
                        AddExpandCollapse(canExpand, useSmallIcons: true);
                    }
                    firstCell = false;
                }
                Rebuild(cell);
                End();
            }
            End();
        }

        /// <summary>
        /// Emits both icons and hides one with an inline style, e.g. isExpanded false shows
        /// collapsed.png and hides expanded.png, so the client can swap them without new markup.
        /// </summary>
        private void AddExpandCollapse(bool canExpand, bool isExpanded = false, bool useSmallIcons = false)
        {
            using (new ScopedDiv(this, null, "expandCollapse"))
            {
                if (canExpand)
                {
                    string collapsed = useSmallIcons ? "collapsed_small.png" : "collapsed.png";
                    string expanded = useSmallIcons ? "expanded_small.png" : "expanded.png";
                    MakeImage(collapsed, "collapsed", "style", isExpanded ? "display:none;" : "");
                    MakeImage(expanded, "expanded", "style", isExpanded ? "" : "display:none;");
                }
            }
        }

        /// <summary>
        /// Returns a new handler closing over attrs, so each tag registered this way keeps its own
        /// attribute set.
        /// </summary>
        private Transform.Rebuilder.Build MakeDivFn(params string[] attrs)
        {
            return content => MakeDiv(content, attrs);
        }

        private void MakeDiv(Content content, params string[] attrs)
        {
            Begin(Elements.DIV, attrs);
            Rebuild(content.Children);
            End();
        }

        private void MakeSpan(Content content, params string[] attrs)
        {
            Begin(Elements.SPAN, attrs);
            Rebuild(content.Children);
            End();
        }

        private void MakeCode(Content content)
        {
            Begin(Elements.CODE);
            Rebuild(content.Children);
            End();
        }

        /// <summary>
        /// Renders the description text in a focusable div carrying its URI, a pencil icon, a
        /// hidden confirm/cancel button pair, and the default text shown when the description is
        /// empty. Each call consumes one tab index.
        /// </summary>
        private void MakeEditableDescription(Content content)
        {
            var editableDescTag = (TaggedEditableDescription) content.Tagged;
            using (new ScopedDiv(this, null, "editableDescriptionGroup"))
            {
                using (new ScopedDiv(this, null, "editableDescription", "data-uri", editableDescTag.Uri.AbsoluteUri, "tabindex", GetTabIndex()))
                {
                    Add(Run(editableDescTag.Value));
                }
                using (new ScopedDiv(this, null, "editableDescriptionEditableIcon"))
                {
                    using (new ScopedDiv(this, null, "icon-pencil"))
                    {
                    }
                }
                // The check is an exact, case-sensitive comparison of DefaultText, which must be
                // non-null; it selects both the confirmation class and the button title.
                string classname = editableDescTag.DefaultText.Equals("Add MS_Description")
                                       ? "editableMsDescriptionConfirmation"
                                       : "editableDescriptionConfirmation";
                string confirmTitle = editableDescTag.DefaultText.Equals("Add MS_Description")
                                          ? "Save changes to database"
                                          : "Save configuration";
                using (new ScopedDiv(this, null, classname, "style", "display:none;"))
                {
                    Begin(Elements.BUTTON, "class", "confirm", "title", confirmTitle);
                    End(Elements.BUTTON);
                    Begin(Elements.BUTTON, "class", "cancel", "title", "Cancel changes");
                    End(Elements.BUTTON);
                }
                using (new ScopedDiv(this, null, "defaultText"))
                {
                    Add(Run(editableDescTag.DefaultText));
                }
            }
        }

        /// <summary>
        /// Dereferences m_RenderContext, so a context is required here. The img is always emitted
        /// and hidden when the LogoUri option is blank; in preview the placeholder text and remove
        /// image are shown or hidden opposite to it, and a file input carries the option's URI.
        /// </summary>
        private void MakeLogo(Content content)
        {
            using (new ScopedDiv(this, "logoUpload", "col-sm-2"))
            {
                using (new ScopedDiv(this, "logoDropZone"))
                {
                    string logoValue = m_RenderContext.Project.GetOptionValue(ProjectOption.LogoUri);
                    bool hasLogo = !string.IsNullOrWhiteSpace(logoValue);
                    var css = "display:none;";
                    Add(Element(Elements.IMG, "id", "logo", "src", logoValue, "style", hasLogo ? "" : css));
                    if (m_RenderContext.IsPreview)
                    {
                        using (new ScopedDiv(this, "noLogo", "defaultText", "style", hasLogo ? css : ""))
                        {
                            Add(Run("Project logo"));
                        }
                        MakeImage("no.gif", "Remove logo", new[] {"id", "removeLogo", "style", hasLogo ? "" : css});
                    }
                }
                if (m_RenderContext.IsPreview)
                {
                    Add(Element(Elements.INPUT, "type", "file", "id", "logoFileInput", "name", "files[]", "accept",
                                "image/*", "title", "Project logo", "data-uri",
                                m_RenderContext.UriHelper.UriForProjectOption(ProjectOption.LogoUri).ToString()));
                }
            }
        }

        /// <summary>
        /// The post-increment returns the current value before advancing it, and the invariant
        /// culture keeps the digits culture-independent.
        /// </summary>
        private string GetTabIndex()
        {
            return m_TabIndex++.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// When the current value is one of the options, the select shows with that option selected
        /// and the custom text box is hidden. Otherwise the select is hidden and the text box is
        /// shown holding the value, e.g. options ["A", "B"] with value "C" gives a visible box
        /// containing "C". A "[custom]" option is always appended last.
        /// </summary>
        private void MakeDateDropdown(Content content)
        {
            var dateDrop = (TaggedDateDropdown) content.Tagged;
            bool ddHasValue = dateDrop.Options.Contains(dateDrop.Value);
            var css = new[] {"style", "display:none;"};
            Add(Run("Created:  "));
            var attrs = new[] {"id", "datedropdown", "data-uri", dateDrop.Uri.ToString()};
            if (!ddHasValue) attrs = attrs.Concat(css).ToArray();
            Begin(Elements.SELECT, attrs);
            foreach (string option in dateDrop.Options)
            {
                var optionAttrs = new[] {"value", option};
                if (option == dateDrop.Value) optionAttrs = optionAttrs.Concat(new[] { "selected", "selected" }).ToArray();
                Begin(Elements.OPTION, optionAttrs);
                Add(Run(option));
                End(Elements.OPTION);
            }
            Begin(Elements.OPTION, "value", "[custom]");
            Add(Run("Custom..."));
            End(Elements.OPTION);
            End(Elements.SELECT);

            using (new ScopedDiv(this, "datedropdown-wrapper", null, ddHasValue ? css : new string[] {}))
            {
                var dateTextBox = new[]
                    {
                            "type", "text", "id","datedropdown-custom", "data-uri",
                            dateDrop.Uri.ToString(),
                            "value", ddHasValue ? "" : dateDrop.Value,
                        };
                Begin(Elements.INPUT, dateTextBox);
                End(Elements.INPUT);
                Begin(Elements.BUTTON, "class", "close");
                Add(Run("×"));
                End(Elements.BUTTON);
            }
        }

        /// <summary>
        /// The checkbox carries the option URI and is checked only when breadcrumbs are included.
        /// </summary>
        private void MakeBreadcrumbToggle(Content content)
        {
            var breadcrumbToggle = (TaggedBreadcrumbToggle)content.Tagged;
            Add(Run("Include breadcrumbs: "));
            using (new ScopedDiv(this, "breadcrumbswitch"))
            {
                var attrs = new[] {"type", "checkbox", "data-uri", breadcrumbToggle.Uri.ToString()};
                if (breadcrumbToggle.Included) attrs = attrs.Concat(new[] { "checked", "checked" }).ToArray();
                Add(Element(Elements.INPUT, attrs));
            }
        }

        /// <summary>
        /// Three states: a null Included adds class "indeterminate" without checked, true adds
        /// checked, and false adds neither. Boolean data attributes are lowercased to
        /// "true"/"false", and the label wraps only the checkbox when AddLabel is set.
        /// </summary>
        private void MakeSectionToggle(Content content)
        {
            var sectionToggle = (TaggedSectionToggle)content.Tagged;
            using (new ScopedDiv(this, null, "sectionToggle"))
            {
                string[] attrs = new[]
                                     {
                                         "type", "checkbox", "data-uri", sectionToggle.Uri.AbsoluteUri,
                                         "data-default", sectionToggle.ValueOfInherited.ToString().ToLower(),
                                         "data-section", sectionToggle.SectionGroup,
                                         "data-isparent", sectionToggle.IsParent.ToString().ToLower(), "tabindex",
                                         GetTabIndex()
                                     };
                if (!sectionToggle.Included.HasValue)
                {
                    attrs = attrs.Concat(new[] { "class", "indeterminate" }).ToArray();
                }
                else if (sectionToggle.Included.Value)
                {
                    attrs = attrs.Concat(new[] { "checked", "checked" }).ToArray();

                }

                if(sectionToggle.AddLabel)
                {
                    Begin(Elements.LABEL);
                    Add(Run("Include: "));
                }
                
                Add(Element(Elements.INPUT, attrs));

                if (sectionToggle.AddLabel)
                {
                    End();
                }

                // Exactly one inheritance marker is visible: the span.inherited when the value is
                // inherited, or the notinherited image, whose tooltip names the overridden level,
                // when it is not.
                if (sectionToggle.AddInheritanceIcon)
                {
                    var css = new[] {"style", "display: none;"};
                    string inheritedFrom = GetInheritanceLevelText(sectionToggle.OptionLevelOfInherited);
                    string[] inheritedAttrs = new[] { "class", "inherited" }.Concat(sectionToggle.Inherited ? new string[] { } : css).ToArray();
                    Begin(new Element(Elements.SPAN, inheritedAttrs));
                    AddRun(" ");
                    End();
                    MakeImage("notinherited.png",
                              string.Format("This option is not inherited. It overrides {0}.", inheritedFrom),
                              sectionToggle.Inherited ? css : new string[] {});
                }
            }
        }

        /// <summary>
        /// The children are rendered twice, once in each of the two differently classed divs.
        /// </summary>
        private void DoEditIcon(Content content)
        {
            MakeDiv(content, new[] {"class", "invisible editIcon"});
            MakeDiv(content, new[] {"class", "floatright editIcon"});
        }

        /// <summary>
        /// Reads Tag rather than Tagged; the class is "sqlScripts" followed directly by the tag's
        /// name, so a tag named X yields class "sqlScriptsX".
        /// </summary>
        private void DoSQLScriptTag(Content content)
        {
            var tag = (ColourCoder.ScriptTag) content.Tag;
            MakeSpan(content, new[] {"class", "sqlScripts" + tag.Name});
        }

        private void MakeIcon(string name)
        {
            using (new ScopedDiv(this, null, "glyphicon glyphicon-" + name))
            {
            }
        }

        /// <summary>
        /// Sections start with full-size icons in the expanded state.
        /// </summary>
        private void MakeSectionTitle(Content content)
        {
            using (new ScopedDiv(this, null, "panel-heading"))
            {
                AddExpandCollapse(true, true);
                Rebuild(content.Children);
            }
        }

        private void MakeSectionContents(Content content)
        {
            using (new ScopedDiv(this, null, "panel-body"))
            {
                m_Rebuilder.Rebuild(content.Children);
            }
        }

        private void MakeImage(Content content)
        {
            var imageTag = (TaggedImage) content.Tagged;

            MakeImage(imageTag.ImageName, imageTag.AltText);
        }

        /// <summary>
        /// The src points into the Images folder under the resource path, alt and title both use
        /// altText, and the class is the file name without its extension, e.g.
        /// "collapsed_small.png" gives class "collapsed_small". additionalAttrs are appended after
        /// these.
        /// </summary>
        private void MakeImage(string imageName, string altText, params string[] additionalAttrs)
        {
            var attrs = new[]
                            {
                                "src",
                                Path.Combine(m_PathToResources,
                                             "Images/" + imageName),
                                "alt", altText, "title", altText,
                                "class",
                                Path.GetFileNameWithoutExtension(imageName)
                            }.Concat(additionalAttrs).ToArray();
            Begin(Elements.IMG, attrs);
            End();
        }

        /// <summary>
        /// The node's own children are ignored; a fresh "True" run is rebuilt so it passes through
        /// the normal run handling.
        /// </summary>
        private void DoYes(Content content)
        {
            Begin(Elements.SPAN, "class", "do-yes");
            Rebuild(Content.New(new TaggedRun("True")));
            End();
        }

        private void DoNo(Content content)
        {
            Begin(Elements.SPAN, "class", "do-no");
            Rebuild(Content.New(new TaggedRun("False")));
            End();
        }

        /// <summary>
        /// Unlike MakeImage, no title or class is added; the tag's own attribute pairs are appended
        /// after alt and src.
        /// </summary>
        private void MakeHTMLImage(Content content)
        {
            var htmlImageTag = (HTMLImage) content.Tagged;

            var attrs = new List<string>();
            attrs.Add("alt");
            attrs.Add(htmlImageTag.AltText);
            attrs.Add("src");
            attrs.Add(Path.Combine(m_PathToResources, "Images/" + htmlImageTag.ImageName));
            attrs.AddRange(htmlImageTag.Attrs);

            Begin(Elements.IMG, attrs.ToArray());
            End();
        }

        /// <summary>
        /// Quick-links sections produce no output. A section whose contents are empty is marked
        /// panel-collapsed, and any other is marked panel-collapsible.
        /// </summary>
        private void MakeSection(Content content)
        {
            if (content.Tag.IsA(Sections.QuickLinks)) return;
            string classList = "panel panel-default";
            if (SectionHasEmptyContents(content))
            {
                classList += " panel-collapsed";
            }
            else
            {
                classList += " panel-collapsible";
            }

            MakeDiv(content, "class", classList);
        }

        /// <summary>
        /// All returns true on an empty sequence, so a section with no SectionContents child, or
        /// with contents that have no children, counts as empty.
        /// </summary>
        private static bool SectionHasEmptyContents(Content content)
        {
            return content.Children.Where(c => c.Tag.Equals(Style.SectionContents))
                .SelectMany(c => c.Children).All(c => c.IsEmpty());
        }

        /// <summary>
        /// Begins a div on construction and ends it on Dispose, so a using block keeps the markup
        /// balanced. Id and class are added only when non-empty, followed by any extra name/value
        /// pairs.
        /// </summary>
        private class ScopedDiv : IDisposable
        {
            private readonly HTMLContentBuilder m_Builder;

            public ScopedDiv(HTMLContentBuilder builder, string id = null, string @class = null,
                             params string[] extraAttr)
            {
                m_Builder = builder;
                IEnumerable<string> attrs = new string[] {};
                if (!string.IsNullOrEmpty(id))
                    attrs = attrs.Concat(new[] {"id", id});
                if (!string.IsNullOrEmpty(@class))
                    attrs = attrs.Concat(new[] {"class", @class});
                attrs = attrs.Concat(extraAttr);
                m_Builder.Begin(Elements.DIV, attrs.ToArray());
            }

            #region IDisposable Members

            public void Dispose()
            {
                m_Builder.End();
            }

            #endregion
        }

        /// <summary>
        /// Works in two phases: rebuilding runs the Save handlers, which only stash the matching
        /// subtrees, and Apply then places them as div#header (breadcrumbs, headerText) followed by
        /// div#pageTitle.
        /// </summary>
        private class ReformTitle : HTMLContentBuilder
        {
            private readonly string m_PathToResources;
            private readonly string m_PathToRoot;
            private readonly Transform.Rebuilder m_Rebuilder;
            private readonly RenderContext m_RenderContext;
            private Content m_BreadCrumbs;
            private Content m_HeaderText;
            private Content m_TitleName;

            public ReformTitle(RenderContext renderContext, string pathToResources, string pathToRoot)
                : this()
            {
                m_RenderContext = renderContext;
                m_PathToResources = pathToResources;
                m_PathToRoot = pathToRoot;
            }

            private ReformTitle()
            {
                m_Rebuilder = new Transform.Rebuilder(this);
                m_Rebuilder.OnTag(Regions.BreadCrumbs, SaveBreadcrumbs);
                m_Rebuilder.OnTag(Regions.HeaderText, SaveHeaderText);
                m_Rebuilder.OnTag(Tags.TitleName, SaveTitleName);
            }

            /// <summary>
            /// If a tag occurs more than once, the last occurrence replaces the earlier ones.
            /// </summary>
            public Content Apply(IList<Content> content)
            {
                m_Rebuilder.Rebuild(content);
                using (new ScopedDiv(this, "header", null))
                {
                    using (new ScopedDiv(this, "breadcrumbs", null))
                    {
                        Add(m_BreadCrumbs);
                    }
                    using (new ScopedDiv(this, "headerText", null))
                    {
                        Add(m_HeaderText);
                    }
                }
                using (new ScopedDiv(this, "pageTitle", null))
                {
                    Add(m_TitleName);
                }
                return ToContent();
            }
            
            private void SaveBreadcrumbs(Content content)
            {
                m_BreadCrumbs = content;
            }

            private void SaveHeaderText(Content content)
            {
                m_HeaderText = content;
            }

            private void SaveTitleName(Content content)
            {
                m_TitleName = content;
            }
        }

        private class ReformFooter : HTMLContentBuilder
        {
            private readonly string m_PathToResources;
            private readonly string m_PathToRoot;
            private readonly Transform.Rebuilder m_Rebuilder;
            private readonly RenderContext m_RenderContext;
            private Content m_Copyright;
            private Content m_CreatedDate;
            private Content m_FooterText;

            public ReformFooter(RenderContext renderContext, string pathToResources, string pathToRoot)
                : this()
            {
                m_RenderContext = renderContext;
                m_PathToResources = pathToResources;
                m_PathToRoot = pathToRoot;
            }

            private ReformFooter()
            {
                m_Rebuilder = new Transform.Rebuilder(this);
                m_Rebuilder.OnTag(Tags.Copyright, SaveCopyright);
                m_Rebuilder.OnTag(Tags.CustomFooterText, SaveFooterText);
                m_Rebuilder.OnTag(Tags.CreatedDate, SaveCreatedDate);
            }

            public Content Apply(IList<Content> content)
            {
                m_Rebuilder.Rebuild(content);
                using (new ScopedDiv(this, "footer", null))
                {
                    using (new ScopedDiv(this, null, "row"))
                    {
                        using (new ScopedDiv(this, "customtext", "col-sm-4"))
                        {
                            // Re-tagging the custom text as ProjectAuthor lets the outer builder
                            // wrap it in div#projectauthor when it rebuilds this result.
                            Add(Tag(Regions.ProjectAuthor, m_FooterText.Children));
                        }
                        using (new ScopedDiv(this, "copyright", "col-sm-4"))
                        {
                            Add(Group(m_Copyright.Children));
                        }
                        using (new ScopedDiv(this, "date", "col-sm-4"))
                        {
                            Add(Group(m_CreatedDate.Children));
                        }
                    }
                }
                return ToContent();
            }

            private void SaveCopyright(Content content)
            {
                m_Copyright = content;
            }

            private void SaveFooterText(Content content)
            {
                m_FooterText = content;
            }

            private void SaveCreatedDate(Content content)
            {
                m_CreatedDate = content;
            }
        }
    }
    
}
