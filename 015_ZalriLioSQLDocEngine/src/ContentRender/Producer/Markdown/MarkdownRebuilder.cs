/*
 * Turns a tagged content tree for one documentation page into Markdown text. The constructor pairs
 * each tag, region or style with a handler, and Rebuild passes content back through those handlers
 * as nested content is reached. Each handler writes through one shared MarkdownFormatter, usually
 * by wrapping a Rebuild of the children in a formatter call such as a heading, paragraph or list
 * item. The two nested rebuilders reorder title and footer parts before they are rendered. The
 * page's own path is kept so that links and images can be made relative to it.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using ZalriLio.SQLDoc.Engine.Project;
using Tags = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Tags;

#endregion

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.Markdown
{
    class MarkdownRebuilder : ContentRebuilder
    {
        private static readonly ILog log = LogManager.GetLogger("Engine.MarkdownRebuilder");

        /// <summary>
        /// Gathers the breadcrumbs, header text and title name from a title region and emits them
        /// in a fixed order: header text, then breadcrumbs, then title name. If a part appears more
        /// than once, the last one seen wins, because each handler overwrites its property.
        /// </summary>
        class RebuildHeader : ContentRebuilder
        {
            public RebuildHeader()
            {
                OnTag(Regions.BreadCrumbs, content => Breadcrumbs = content);
                OnTag(Regions.HeaderText, content => HeaderText = content);
                OnTag(Tags.TitleName, content => TitleName = content);
            }

            private Content TitleName { get; set; }
            private Content HeaderText { get; set; }
            private Content Breadcrumbs { get; set; }

            public Content Apply(IList<Content> content)
            {
                Rebuild(content);
                // Only the header text's children are wrapped in a group, so the HeaderText region
                // tag is not on the result and DoHeaderText is not reached for it when the result
                // is rendered.
                Add(Group(HeaderText.Children));
                Add(Breadcrumbs);
                Add(TitleName);

                return ToContent();
            }
        }

        class RebuildFooter : ContentRebuilder
        {
            public RebuildFooter()
            {
                OnTag(Tags.Copyright, content => Copyright = content);
                OnTag(Tags.CustomFooterText, content => FooterText = content);
                OnTag(Tags.CreatedDate, content => CreatedDate = content);
            }

            private Content CreatedDate { get; set; }

            private Content FooterText { get; set; }

            private Content Copyright { get; set; }

            public Content Apply(IList<Content> content)
            {
                Rebuild(content);
                Add(Group(FooterText.Children));
                Add(Group(Copyright.Children));
                Add(Group(CreatedDate.Children));

                return ToContent();
            }
        }

        private readonly MarkdownFormatter m_MarkdownFormatter;
        private readonly string m_NodePath;
        private readonly RenderContext m_RenderContext;

        public MarkdownRebuilder(string nodepath, RenderContext renderContext)
        {
            m_MarkdownFormatter = new MarkdownFormatter();
            m_NodePath = nodepath;
            this.m_RenderContext = renderContext;

            OnTag(Regions.Title, DoTitle);
            OnTag(Tags.TitleName, DoTitleName);
            OnTag(Regions.HeaderText, DoHeaderText);
            OnTag(Regions.BreadCrumbs, DoBreadCrumbs);
            OnTag(Tags.Footer, DoFooter);
            OnTag(Style.SectionTitle, DoSectionTitle);
            OnTag(Tags.Section, DoSection);
            OnTag(Style.SectionContents, DoSectionContents);
            OnTag(Tags.Yes, DoYes);
            OnTag(Tags.No, DoNo);
            OnTag(Tags.List, DoList);
            OnTag(Style.DependencyList, DoList);
            OnTag(Tags.Table, DoTable);
            OnTag(Style.Description, DoDescriptionInTable);
            OnTag(Tags.LinkSource, DoLinkSource);
            OnTag(Tags.LinkTarget, DoLinkTarget);
            OnTag(Tags.Code, MakeDoScriptFn(""));
            OnTag(Style.SQLScript, MakeDoScriptFn("sql"));
            OnTag(Style.SQLScriptEncrypted, MakeDoScriptFn("sql"));
            OnTag(Tags.Run, DoRun);
            OnTag(Tags.Image, DoImage);
            OnTag(Sections.Description, DoDescription);
            OnTag(Regions.ProjectContents, DoContents);
            OnTag(Regions.ProjectLogo, DoLogo);
            OnTag(Regions.ProjectDescription, DoProjectDescription);
            OnTag(Tags.HTMLSpecific, DoNothing);
            OnTag(Regions.QuickLinks, DoNothing);
        }

        /// <summary>
        /// Begin is called before any content is rebuilt. The Markdown is built up in the formatter
        /// and written to the writer in one piece at the end.
        /// </summary>
        public void Produce(Content content, TextWriter writer)
        {
            m_MarkdownFormatter.Begin();
            Rebuild(content);
            writer.Write(m_MarkdownFormatter.ToString());
        }

        /// <summary>
        /// Serves both plain lists and dependency lists. Each direct child becomes one list item,
        /// with its own content rendered inside that item.
        /// </summary>
        void DoList(Content content)
        {
            foreach(var child in content.Children)
            {
                m_MarkdownFormatter.ListItem(() => Rebuild(child));
            }
        }

        void DoDescription(Content content)
        {
            Rebuild(content.Children);
        }

        void DoLogo(Content content)
        {
            // The paragraph is opened even when no logo bytes come back, and in that case nothing
            // is written inside it. The saved logo is referenced as "Images/logo.png" from the
            // output root, not relative to the page path as in DoImage.
            m_MarkdownFormatter.Paragraph(() =>
            {
                var logoBytes = ResourceHelper.GetLogoBytes(m_RenderContext.Project.GetOptionValue(ProjectOption.LogoUri), log);
                if(logoBytes != null)
                {
                    File.WriteAllBytes(Path.Combine(m_RenderContext.PathToGenerateDocumentation, "Images", "logo.png"), logoBytes);
                    m_MarkdownFormatter.Image("Project Logo", "Images/logo.png");
                }
            });
        }

        void DoContents(Content content)
        {
            Rebuild(content.Children);
        }

        void DoProjectDescription(Content content)
        {
            m_MarkdownFormatter.Paragraph(() => Rebuild(content.Children));
        }

        void DoTitle(Content content)
        {
            // A new RebuildHeader is made for each title, so collected parts never carry over
            // between titles.
            RebuildHeader rebuild = new RebuildHeader();

            Rebuild(rebuild.Apply(content.Children));
        }

        void DoBreadCrumbs(Content content)
        {
            m_MarkdownFormatter.Paragraph(() => Rebuild(content.Children));
        }

        void DoTitleName(Content content)
        {
            m_MarkdownFormatter.H1(() => Rebuild(content.Children));
        }

        void DoHeaderText(Content content)
        {
            m_MarkdownFormatter.H4(() => Rebuild(content.Children));
        }

        void DoFooter(Content content)
        {
            var footer = new RebuildFooter();
            foreach(var child in footer.Apply(content.Children).Children)
            {
                m_MarkdownFormatter.H6(() => Rebuild(child));
            }
        }

        void DoSectionTitle(Content content)
        {
            m_MarkdownFormatter.H2(() => Rebuild(content.Children));
        }

        void DoSectionContents(Content content)
        {
            m_MarkdownFormatter.Paragraph(() => Rebuild(content.Children));
        }

        void DoSection(Content content)
        {
            // Every section is followed by a separator, including the last one on the page.
            Rebuild(content.Children);
            m_MarkdownFormatter.Separator();
        }

        void DoNo(Content content)
        {
            m_MarkdownFormatter.Text("NO");
        }

        void DoYes(Content content)
        {
            m_MarkdownFormatter.Text("YES");
        }

        void DoTable(Content content)
        {
            // Select is lazy, so no cell is rendered here. Each cell becomes an action that
            // rebuilds that column's content only when the formatter's Table calls it, and this
            // keeps the cell output inside the table layout.
            Func<Content, Action> columnRebuilder = column => () => Rebuild(column);
            Func<Content, IEnumerable<Action>> rowRebuilder = row => row.Children.Select(columnRebuilder);

            m_MarkdownFormatter.Table(content.Children.Select(rowRebuilder));
        }

        void DoDescriptionInTable(Content content)
        {
            m_MarkdownFormatter.Emphasis(() => Rebuild(content.Children));
        }

        void DoLinkTarget(Content content)
        {
            // A link target without a TaggedLink gets the empty name.
            var name = (content.Tagged as TaggedLink)?.Name ?? "";

            m_MarkdownFormatter.LinkTarget(name, () => Rebuild(content.Children));
        }

        void DoLinkSource(Content content)
        {
            var taggedLink = content.Tagged as TaggedLink;
            var node = taggedLink.Node;
            var name = taggedLink.Name;
            string link;

            // There are three cases. With a node and no name, the link is a relative file path
            // from this page to the node's page, with backslashes turned to slashes first (for
            // example "Tables\\Orders.md" becomes "Tables/Orders.md"). With a node and a name, it
            // is an anchor on the same page, so name "Columns" gives "#Columns". With no node, the
            // name is used as the link as it is.
            if(node != null)
            {
                if(string.IsNullOrEmpty(name))
                {
                    string fromPath = m_NodePath.Replace("\\", "/");
                    link = node.FilePath.Replace("\\", "/");
                    link = MarkdownHelper.GenerateRelativePath(fromPath, link);
                }
                else
                {
                    link = "#" + name;
                }
            }
            else
            {
                link = name;
            }

            m_MarkdownFormatter.Link(link, () => Rebuild(content.Children));
        }

        /// <summary>
        /// Builds a handler that captures the fence language. Code blocks get the empty language,
        /// and plain and encrypted SQL scripts both get "sql".
        /// </summary>
        Rebuilder.Build MakeDoScriptFn(string language)
        {
            return content => DoScript(content, language);
        }

        void DoScript(Content content, string language)
        {
            m_MarkdownFormatter.Script(language, () => Rebuild(content.Children));
        }

        void DoImage(Content content)
        {
            var tagged = (TaggedImage)content.Tagged;
            var currentPath = m_NodePath.Replace("\\", "/");
            // Images are expected under the output "Images" folder. For example, ImageName
            // "key.png" gives "Images/key.png", which is then made relative to the current page
            // path.
            var imagePath = string.Format("Images/{0}", tagged.ImageName);
            var relativePath = MarkdownHelper.GenerateRelativePath(currentPath, imagePath);

            m_MarkdownFormatter.Image(tagged.AltText, relativePath);
        }

        void DoRun(Content content)
        {
            var run = content.Tagged as TaggedRun;
            m_MarkdownFormatter.Text(run.Text);
        }

        /// <summary>
        /// Used for HTML-only content and quick links, so those tags and all their children are
        /// left out of the Markdown.
        /// </summary>
        void DoNothing(Content content) { }
    }
}
