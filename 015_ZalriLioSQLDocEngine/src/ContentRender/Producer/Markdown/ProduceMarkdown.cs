/*
 * Writes the whole documentation tree as Markdown files. PreTask gives each node a unique ".md"
 * file name and copies the resources "Images" folder into the output folder. ProduceNode then
 * walks a node's content, and for each Node region it writes that node's page to the output folder
 * under the node's FilePath. The page text itself is built by ProduceMarkdownDocument.
 */
#region

using System.IO;
using ZalriLio.SQLDoc.Engine.ContentRender.Extract;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using ZalriLio.SQLDoc.Engine.ObjectTree;

#endregion

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.Markdown
{
    class ProduceMarkdown : IProducer
    {
        class ProducePage : ContentRebuilder
        {
            private readonly string m_OutputDir;
            private readonly RenderContext m_Render;

            public ProducePage(RenderContext render)
            {
                m_Render = render;
                m_OutputDir = render.PathToGenerateDocumentation;

                OnTag(Regions.Node, DoNode);
            }

            public void Produce(Content content)
            {
                Apply(new[] { content });
            }

            /// <summary>
            /// The parent directories for the page are created first, because FilePath may include
            /// subfolders. File.CreateText replaces any file already at that path.
            /// </summary>
            void DoNode(Content content)
            {
                var node = (TaggedNode)content.Tagged;
                var path = Path.Combine(m_OutputDir, node.Node.FilePath);
                Directory.CreateDirectory(Path.GetDirectoryName(path));

                // Disposing the writer flushes and closes each page file before the next node is
                // handled.
                using(var writer = File.CreateText(path))
                {
                    WriteNodeToStream(node.Node, writer);
                }
            }

            private void WriteNodeToStream(DatabaseObjectNode node, TextWriter writer)
            {
                string currPath = node.PathToRoot;

                if(m_Render.IsPreview)
                {
                    string resourcePath = m_Render.PathToResources;
                }
                var content = Content.New(new TaggedNode(node));

                new ProduceMarkdownDocument(m_Render).Produce(content, writer);
            }
        }

        readonly RenderContext m_RenderContext;

        public ProduceMarkdown(RenderContext renderContext)
        {
            this.m_RenderContext = renderContext;
        }

        public void PreTask(Content content)
        {
            // Give each page a unique filename.
            FileNameGenerator.GiveUniqueNames((TaggedNode)content.Tagged, ".md", m_RenderContext); 
           
            // Copy images from the resources folder to the documentation folder.
            ResourceHelper.CopyFiles(m_RenderContext.PathToResources, m_RenderContext.PathToGenerateDocumentation, IncludeImagesOnly);
        }

        public void ProduceNode(Content content)
        {
            // Only the tag is carried into the new content, without the children, so the page walk
            // starts from the node itself.
            new ProducePage(m_RenderContext).Produce(Content.New(content.Tagged));
        }

        public void PostTask(Content content) { }
        
        /// <summary>
        /// Returns the output folder itself, not a single start file.
        /// </summary>
        public string EntryFilePath()
        {
            return m_RenderContext.PathToGenerateDocumentation;
        }

        /// <summary>
        /// Keeps only the Images folder and the files directly inside it. With resources at "res",
        /// both "res\\Images" and "res\\Images\\a.png" pass, while "res\\Images\\sub\\b.png" and
        /// "res\\style.css" do not.
        /// </summary>
        private bool IncludeImagesOnly(string file)
        {
            string imageDirectory = Path.Combine(m_RenderContext.PathToResources, "Images");
            return file == imageDirectory || Path.GetDirectoryName(file) == imageDirectory;
        }
    }
}
