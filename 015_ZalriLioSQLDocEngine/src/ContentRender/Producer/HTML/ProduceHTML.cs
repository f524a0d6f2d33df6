/*
 * Writes a tagged content tree as HTML text to a TextWriter. Produce stores the writer and emits
 * the doctype, then Rebuild sends each tag to the handler registered in the private constructor. A
 * node tag is expanded by extracting its main content and footer, reforming both to HTML, wrapping
 * them, and rebuilding the result through these same handlers. Elements become begin/end tags,
 * runs are escaped, and raw text is written unchanged. A flag set during a SQL-script section
 * switches the escaping used for its runs.
 */
using System.IO;
using log4net;
using ZalriLio.SQLDoc.Engine.ContentRender.Extract;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using System.Collections.Generic;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
	internal class ProduceHTML : ContentRebuilder
	{
		public string DocType { get; set; } = "<!DOCTYPE HTML>";

		readonly RenderContext m_Render;
		/// <summary>
		/// Both paths are never null: the constructors turn a null argument into an empty string.
		/// </summary>
		readonly string m_PathToResources = "";
		/// <summary>
		/// Only the three-argument constructor sets this, so the one-argument form leaves the root
		/// path empty.
		/// </summary>
		readonly string m_PathToRoot = "";

		// These cross the section / run boundaries
		bool m_InsideSQLScript;

		#region Constructors & Togglers
		protected static readonly ILog log = LogManager.GetLogger("ProduceHTML");
		TextWriter m_Writer;

		/// <summary>
		/// Both public constructors chain here, so every instance dispatches the same five tags.
		/// </summary>
		ProduceHTML()
		{
			OnTag(Tags.Run, DoRun);
			OnTag(Tags.Raw, DoRaw);
			OnTag(Sections.SQLScript, NoteSQLScript);
			OnTag(Tags.HTMLElement, DoElement);
			OnTag(Regions.Node, DoNode);
		}

		public ProduceHTML(RenderContext render) : this()
		{
			m_Render = render;
			m_PathToResources = render.PathToResources ?? "";
		}

		public ProduceHTML(RenderContext render, string pathToResources, string pathToRoot)
			: this()
		{
			m_Render = render;
			m_PathToResources = pathToResources ?? "";
			m_PathToRoot = pathToRoot ?? "";
		}

		#endregion

		public bool UseXMLTags { get; set; }

		/// <summary>
		/// Handlers write to m_Writer, so the writer must be set here before Rebuild runs any of
		/// them.
		/// </summary>
		public void Produce(Content content, TextWriter writer)
		{
			m_Writer = writer;
			// We always write this out. It's lost on the reformers.
			m_Writer.Write(DocType);

			Rebuild(content);
		}
        void DoNode(Content content)
        {
            var node = (TaggedNode)content.Tagged;
            // Pull it apart, and put it back together
            var extractor = ExtractBase.New(m_Render, node.Node);
            var mainContent = extractor.GetContent();
            var stage2 = new ReformHTML(m_Render, m_PathToResources, node.Node.PathToRoot).Apply(mainContent);
            var footer = extractor.GetFooter();
            // The footer is reformed separately with MakeHTML and grouped with the body, so the
            // wrapper below encloses both.
            var bodyAndFooter = Content.New(new TaggedBase(Tags.Group), new List<Content> { stage2, new ReformHTML(m_Render, m_PathToResources, node.Node.PathToRoot).MakeHTML(footer) });
            var standardHtml = m_Render.Project.OutputStyle == Project.OutputStyle.StandardHTML;
            mainContent = new WrapHTML(m_Render, m_PathToResources, m_PathToRoot, node.Node.Name, standardHtml).Apply(bodyAndFooter);
            // The wrapped page is rebuilt through this producer's handlers, which turn its
            // elements, runs and raw text into output.
            Rebuild(mainContent);
        }

        void NoteSQLScript(Content content)
		{
			// The flag is raised only while this section's children are rebuilt, so DoRun uses the
			// non-breaking-space escaping just for script text.
			m_InsideSQLScript = true;
			Rebuild(content.Children);
			m_InsideSQLScript = false;
		}

		void DoElement(Content content)
		{
			var element = (Element)content.Tagged;
			var children = content.Children;

			// An empty element with no children is written as one begin tag that honours
			// UseXMLTags. An empty element that has children is logged and still written as a
			// begin/end pair.
			if (element.Empty && children.Count == 0)
			{
				m_Writer.Write(element.BeginTag(UseXMLTags));
				return;
			}
			if (element.Empty)
			{
				log.Debug("Empty node had children!");
			}

			m_Writer.Write(element.BeginTag());
			Rebuild(children);
			m_Writer.Write(element.EndTag());
		}

		void DoRun(Content content)
		{
			var node = (TaggedRun)content.Tagged;

			if (m_InsideSQLScript)
			{
				m_Writer.Write(HTMLHelper.EscapeWithNonBreakingSpaces(node.Text, UseXMLTags));
			}
			else
			{
				m_Writer.Write(HTMLHelper.EscapeWithBreakingSpaces(node.Text, UseXMLTags));
			}
		}
		void DoRaw(Content content)
		{
			var node = (TaggedRaw)content.Tagged;
			m_Writer.Write(node.Text);
		}
	}
}
