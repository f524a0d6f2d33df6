/*
 * Builds a framed HTML entry point around the generated documentation. After the main output,
 * PostTask writes main.html, a frameset with a 280-pixel TREE frame and a DATA frame that opens
 * the index page. It then writes tree.html for the TREE frame. EntryFilePath returns main.html, so
 * callers open the frameset rather than the index page.
 */
using System.IO;
using ZalriLio.SQLDoc.Engine.ContentRender.Extract;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    internal class ProduceFramedHTML : ProduceHTMLDocuments
    {
        private const string m_TreeFileName = "tree.html";
        private const string m_FrameSetFileName = "main.html";

        public ProduceFramedHTML(RenderContext render) : base(render)
        {
        }

        public override void PostTask(Content content)
        {
            DoFrameSet();
        }

        public override string EntryFilePath()
        {
            return Path.Combine(m_Render.PathToGenerateDocumentation, m_FrameSetFileName);
        }

        private void DoFrameSet()
        {
            OutputMasterFramePage();
            OutputTreePage();
        }

        private void OutputTreePage()
        {
            var fileName = Path.Combine(m_Render.PathToGenerateDocumentation, m_TreeFileName);

            using (TextWriter writer = File.CreateText(fileName))
            {
                // Extracts the tree with "DATA", the name the frameset gives the content frame,
                // then passes it through ReformHTML with the tree file's path.
                Content contentTreeRaw = new ExtractTreeView(m_Render, "DATA").GetContentRaw();
                contentTreeRaw = new ReformHTML(m_Render, string.Empty, fileName).Apply(contentTreeRaw);
                HTMLContentBuilder content = new HTMLContentBuilder();
                // Three Begin calls open the table, row and cell; the three End calls below close
                // them innermost first, before ToContent takes the result.
                content.Begin(Elements.TABLE, "class", "treeViewTable");
                content.Begin(Elements.TR);
                content.Begin(Elements.TD, "valign", "top", "width", "100%");
                content.Add(contentTreeRaw);
                content.End();
                content.End();
                content.End();
                contentTreeRaw = content.ToContent();
                // WrapHTML wraps the table as a complete page, then ProduceHTML writes it with
                // XML-style tags.
                contentTreeRaw = new WrapHTML(m_Render, string.Empty, fileName, "tree view", true).Apply(contentTreeRaw);
                new ProduceHTML(null, string.Empty, string.Empty) { UseXMLTags = true }.Produce(contentTreeRaw, writer);
            }
        }

        private void OutputMasterFramePage()
        {
            using (TextWriter writer = File.CreateText(Path.Combine(m_Render.PathToGenerateDocumentation, m_FrameSetFileName)))
            {
                writer.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Frameset//EN\" \"http://www.w3.org/TR/html4/frameset.dtd\">");
                writer.WriteLine("<html lang=\"en\">");
                // The project name goes straight into the markup, so it is escaped first.
                var projectNameSafe = HTMLHelper.Escape(m_Render.Project.Name);
                writer.WriteLine("<head><title>{0}</title></head>", projectNameSafe);
                writer.WriteLine("<frameset cols=\"280,*\">");
                writer.WriteLine("<frame src=\"{0}\" marginwidth=\"5\" marginheight=\"5\" name=\"TREE\">", m_TreeFileName);
                writer.WriteLine("<frame src=\"{0}\" marginwidth=\"10\" marginheight=\"10\" name=\"DATA\">", m_IndexFileName);
                writer.WriteLine("</frameset>");
            }
        }
    }
}
