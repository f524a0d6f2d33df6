using System.IO;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML;
using ZalriLio.SQLDoc.Engine.Utils;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.CHM
{
    /// <summary>
    /// Writes the pages as HTML, then the HTML Help project for them, and compiles it into one
    /// .chm file named after the project.
    /// </summary>
    internal class ProduceCHM : ProduceHTMLDocuments
    {
        public ProduceCHM(RenderContext render) : base(render)
        {
        }

        private string HelpName
        {
            get { return FileNameSanitizer.Sanitize(string.IsNullOrEmpty(m_Render.Project.Name) ? "Documentation" : m_Render.Project.Name); }
        }

        public override void PostTask(Content content)
        {
            var root = ((TaggedNode)content.Tagged).Node;
            string projectPath = CHMHelper.WriteProject(m_Render.PathToGenerateDocumentation, HelpName, m_Render.Project.Name, root);
            CHMHelper.Compile(projectPath);
        }

        public override string EntryFilePath()
        {
            return Path.Combine(m_Render.PathToGenerateDocumentation, HelpName + ".chm");
        }
    }
}
