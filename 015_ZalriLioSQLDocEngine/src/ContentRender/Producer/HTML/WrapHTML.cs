using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    /// <summary>
    /// Wraps a page's HTML content into a whole document: a head with the title, the stylesheet
    /// and, for pages that show the navigation tree, jQuery, zTree and the tree script, and a body
    /// holding the content. Content tagged as HTML header goes into the head; a body element in
    /// the content is merged into the one body.
    /// </summary>
    internal class WrapHTML : ContentRebuilder
    {
        private readonly string m_PathToResources;
        private readonly string m_Title;
        private readonly bool m_IncludeTreeView;
        private readonly List<Content> m_Header = new List<Content>();

        public WrapHTML(RenderContext render, string pathToResources, string pathToRoot, string title, bool includeTreeView)
        {
            m_PathToResources = (pathToResources ?? string.Empty).Replace('\\', '/').TrimEnd('/');
            m_Title = title ?? string.Empty;
            m_IncludeTreeView = includeTreeView;
            OnTag(Tags.HTMLHeader, content => m_Header.AddRange(content.Children));
            OnTag(Elements.BODY.Tag, content => Rebuild(content.Children));
        }

        public Content Apply(Content content)
        {
            Rebuild(content);
            Content body = ToContent();

            var page = new HTMLContentBuilder();
            page.Begin(Elements.HTML, "lang", "en");
            page.Begin(Elements.HEAD);
            page.AddRaw("<meta charset=\"utf-8\">");
            page.Begin(Elements.TITLE);
            page.AddRun(m_Title);
            page.End();
            page.Add(page.Element(Elements.LINK, "rel", "stylesheet", "type", "text/css", "href", Resource("style.css")));
            if (m_IncludeTreeView)
            {
                page.Add(page.Element(Elements.LINK, "rel", "stylesheet", "type", "text/css", "href", Resource("zTreeStyle/zTreeStyle.css")));
                page.Add(page.Element(Elements.SCRIPT, "type", "text/javascript", "src", Resource("Scripts/jquery.min.js")));
                page.Add(page.Element(Elements.SCRIPT, "type", "text/javascript", "src", Resource("Scripts/jquery.ztree.core.min.js")));
                page.Add(page.Element(Elements.SCRIPT, "type", "text/javascript", "src", Resource("Scripts/tree.js")));
            }
            page.AddRange(m_Header);
            page.End();
            page.Begin(Elements.BODY);
            page.Add(body);
            page.End();
            page.End();
            return page.ToContent();
        }

        /// <summary>
        /// The resource's address from the page: under the resources path given, which may be
        /// relative to the page ("../"), absolute for the preview host ("/resources") or empty.
        /// </summary>
        private string Resource(string name)
        {
            return m_PathToResources.Length == 0 ? name : m_PathToResources + "/" + name;
        }
    }
}
