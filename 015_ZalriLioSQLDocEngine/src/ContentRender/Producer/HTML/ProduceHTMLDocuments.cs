/*
 * Builds an HTML documentation set with one file per database-object node. PreTask gives the nodes
 * unique .html names and copies the resource files into the output folder. ProduceNode passes a
 * node to ProduceHTMLPage, which creates that node's file under the output folder and fills it
 * with ProduceHTML. ProduceStandardHTML does nothing after the build and names index.html in the
 * output folder as the entry file.
 */
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using System.IO;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using log4net;
using ZalriLio.SQLDoc.Engine.ContentRender.Extract;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
	internal abstract class ProduceHTMLDocuments : ContentRebuilder, IProducer
	{
		protected const string suffix = ".html";
		protected const string m_IndexFileName = "index.html";

		protected readonly RenderContext m_Render;

		protected static readonly ILog log = LogManager.GetLogger("ProduceHTMLDocuments");

		protected ProduceHTMLDocuments(RenderContext render)
		{
			m_Render = render;
		}

		public void ProduceNode(Content content)
		{
            // Only the node's tag is passed on, and the page producer rebuilds the node's content
            // from it.
            new ProduceHTMLPage(m_Render).Produce(Content.New(content.Tagged)); 
		}

        public abstract void PostTask(Content content);
		public virtual void PreTask(Content content)
		{
			// The cast requires the root content to be tagged as a node.
			FileNameGenerator.GiveUniqueNames((TaggedNode)content.Tagged, suffix, m_Render);
            ResourceHelper.CopyFiles(
                m_Render.PathToResources,
                m_Render.PathToGenerateDocumentation,
                IncludeAllBarWordFolderAndEditingJS
                );
        }
        /// <summary>
        /// Copy filter. In the top level of the resources folder it skips an entry named "Word";
        /// anywhere else it skips files named editing.js. For example, resources/Word and
        /// resources/js/editing.js return false, and resources/css/site.css returns true. The first
        /// test needs PathToResources written in the same form that GetDirectoryName returns.
        /// </summary>
        private bool IncludeAllBarWordFolderAndEditingJS(string file)
        {
            if (Path.GetDirectoryName(file) == m_Render.PathToResources) return Path.GetFileName(file) != "Word";
            return Path.GetFileName(file) != "editing.js";
        }
        public abstract string EntryFilePath();
    }

    internal class ProduceHTMLPage : ContentRebuilder
    {
        readonly string m_OutputDir;
        readonly RenderContext m_Render;

        public ProduceHTMLPage(RenderContext render)
        {
            m_Render = render;
            m_OutputDir = render.PathToGenerateDocumentation;
            OnTag(Regions.Node, DoNode);
        }

        public void Produce(Content content)
        {
            Apply(content);
        }

        public void WriteNodeToStream(DatabaseObjectNode node, TextWriter writer)
        {
            string pathToRoot = node.PathToRoot;

            // In preview the pages use the resources folder in place. Otherwise they reach the
            // resources through the relative path to the output root, where PreTask copied them.
            string pathToResources = m_Render.IsPreview ? m_Render.PathToResources : pathToRoot;

            Content content = Content.New(new TaggedNode(node));
            new ProduceHTML(m_Render, pathToResources, pathToRoot).Produce(content, writer);
        }

        void DoNode(Content content)
        {
            var node = (TaggedNode)content.Tagged;
            // CreateDirectory makes any missing subfolders of the node's relative path and does
            // nothing if they already exist.
            var path = Path.Combine(m_OutputDir, node.Node.FilePath);
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The using block disposes the writer, which flushes and closes the page file.
            using (StreamWriter writer = File.CreateText(path))
            {
                this.WriteNodeToStream(node.Node, writer);
            }
        }
    }

    internal class ProduceStandardHTML : ProduceHTMLDocuments
    {
        public ProduceStandardHTML(RenderContext render) : base(render) { }
        /// <summary>
        /// Standard HTML has no step to run after the pages are built.
        /// </summary>
        public override void PostTask(Content content)
        {}

        public override string EntryFilePath() => Path.Combine(m_Render.PathToGenerateDocumentation, m_IndexFileName);
    }
}
