/*
 * Builds the full Markdown for one node's page. It extracts the page's body and footer, joins them
 * under one group, and renders that group with a MarkdownRebuilder that uses the node's FilePath
 * as the base for relative links.
 */
#region

using System.IO;
using ZalriLio.SQLDoc.Engine.ContentRender.Extract;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;

#endregion

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.Markdown
{
    class ProduceMarkdownDocument
    {
        private readonly RenderContext m_Render;

        public ProduceMarkdownDocument(RenderContext render)
        {
            m_Render = render;
        }

        public void Produce(Content content, TextWriter writer)
        {
            var node = (TaggedNode)content.Tagged;
            var page = ExtractBase.New(m_Render, node.Node);
            var documentContent = Content.New(new TaggedBase(Tags.Group), page.GetContent(), page.GetFooter());

            new MarkdownRebuilder(node.Node.FilePath, m_Render).Produce(documentContent, writer);
        }
    }
}
