/*
 * Renders a page for a list node of database objects: a table with one summary row per child
 * object and, in preview mode, a table of the sections and properties that a single object page
 * would contain. For the preview, a fake child object is extracted and its Uses and UsedBy
 * sections are emptied. PullPseudoSectionsIntoTable then walks that content to map each section to
 * its table-row properties. BuildPseudoSectionsTable turns the map into rows with inclusion
 * toggles. GetContent post-processes the raw output by adding quick links, an optional tree view
 * and basic styling, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Styling;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractListOfObjects : ExtractStandardNode<TypedListNode>
	{
		/// <summary>
		/// Builds an options table from a section-to-properties map: every section gets a toggle
		/// row, and sections with properties also get a collapsible nested table of property
		/// toggles.
		/// </summary>
		public class BuildPseudoSectionsTable : ContentBuilder
		{
			//inputs
			readonly Dictionary<Section, IEnumerable<Prop>> m_ExtractedSections;
			readonly Func<Section, Uri> m_GetUriForSection;
			readonly Func<Section, Prop, Uri> m_GetUriForProperty;
			/// <summary>
			/// Gives the inheritance-icon argument for each toggle; it is called with a null Prop
			/// for section rows.
			/// </summary>
			readonly Func<Section, Prop, bool> m_AddInheritanceIcons;
			readonly RenderContext m_Render;

			public BuildPseudoSectionsTable(RenderContext render, Dictionary<Section, IEnumerable<Prop>> extractedSections,
					Func<Section, Uri> getUriForSection, Func<Section, Prop, Uri> getUriForProperty, Func<Section, Prop, bool> addInheritanceIcons = null)
			{
				m_Render = render;
				m_ExtractedSections = extractedSections;
				m_GetUriForSection = getUriForSection;
				m_GetUriForProperty = getUriForProperty;
				// Without a callback, every toggle is given true.
				m_AddInheritanceIcons = addInheritanceIcons ?? ((sec, prop) => true);
			}

			/// <summary>
			/// Wraps the rows in the SectionsToInclude section, the SectionContents style and an
			/// OptionsSummaryTable; the End calls close them in reverse order, and EndSection
			/// closes the outer section.
			/// </summary>
			public Content Apply()
			{
				Begin(Sections.SectionsToInclude);
				Begin(Style.SectionContents);
				Begin(Tags.OptionsSummaryTable);
				foreach (var row in GetRows().Children)
					Add(row);
				End(Tags.OptionsSummaryTable);
				End(Style.SectionContents);
				EndSection();
				return ToContent();
			}
			public Content GetRows()
			{
				var builder = new ContentBuilder();
				// Indexing is only applied to keys of the same map, so it cannot miss. OrderBy on
				// a bool puts false first, so sections without properties come before those with
				// properties, and the stable sort keeps map order within each group. Any()
				// re-enumerates the property sequence, twice per section.
				Func<Section, bool> sectionHasContent = sec => m_ExtractedSections[sec].Any();
				// Two table rows for every sub-section, the second of which is hideable
				foreach (var section in m_ExtractedSections.Keys.OrderBy(sectionHasContent))
				{
					//First row is always shown, indicated the sub-section name
					bool hasSubtableRow = sectionHasContent(section);
					// The section name goes in the first array of the header row only when a
					// detail row follows; the detail row below puts it in the second array
					// instead.
					builder.Begin(new TaggedCollapsingTableRow(false,
						hasSubtableRow ? new[] { section.Name } : new string[] { },
						new string[] { }, section));
					builder.AddTag(Prop.Name, Run(section.Title));
					builder.AddTag(Prop.Include, TaggedSectionToggle.GetSectionToggle(m_Render, m_GetUriForSection.Invoke(section), false, section.Name, false
						, m_AddInheritanceIcons(section, null)));
					builder.EndRow();

					// Sections with no properties get only the header row.
					if (!hasSubtableRow) continue;
						builder.Begin(new TaggedCollapsingTableRow(false,
							new string[] { },
							new[] { section.Name }, section));
						builder.Begin(Tags.OptionsSummaryTable);
						foreach (var p in m_ExtractedSections[section])
						{
							builder.BeginRow();
							builder.AddTag(Prop.Name, Run(p.Title));
							// Property toggles pass a null section name, unlike the section toggle
							// above.
							builder.AddTag(Prop.Include, TaggedSectionToggle.GetSectionToggle(m_Render, m_GetUriForProperty(section, p), false, null, false, m_AddInheritanceIcons(section, p)));
							builder.EndRow();
						}
						// Closes the nested OptionsSummaryTable first, then the detail row.
						builder.End(); builder.End();
				}
				return builder.ToContent();
			}
		}

		public ExtractListOfObjects(RenderContext render, TypedListNode node) : base(render, node) { }

		/// <summary>
		/// Extracts a fake child of the given types and returns the section map pulled from its
		/// content.
		/// </summary>
		public static PullPseudoSectionsIntoTable GetChildRowFactory(RenderContext renderContext,
			DatabaseObjectNode parent, SQLDocObjectType parentType, SQLDocObjectType objectType,
			DatabaseObjectNode.NodeTypes nodeLevel)
		{
			return new PullPseudoSectionsIntoTable(
				CreateGenericChild(renderContext, parent, parentType, objectType, nodeLevel));
		}
		public override void ExtractBody()
		{
			//note some duplication between output of list view and re-constituted 'mock' view.
			Begin(Sections.Objects);
			Add(new ReformContent(Render, null).Apply(GetObjectsTable()));
			End(Sections.Objects);
			if (Render.IsPreview)
			{ // Construct one 'mock' instance of the Object for the sake of verification.
				// Only the first child supplies the types for the preview; with no children, no
				// preview is added.
				DatabaseObjectNode childNode = Node.Nodes.FirstOrDefault();
				if (childNode != null)
				{
					DatabaseObject databaseObject = childNode.DatabaseObject;
					// The parent and child types come from the real first child, while the node
					// level is fixed to DatabaseObject.
					Dictionary<Section, IEnumerable<Prop>> extractedSections =
						GetChildRowFactory(RenderContext, Node, databaseObject.ParentObjectType,
							databaseObject.ObjectType,
							DatabaseObjectNode.NodeTypes.DatabaseObject).SectionsToProperties;
					// Toggles link to inclusion URIs relative to this list node; no inheritance
					// callback is given, so every toggle gets true.
					Content previewSection = new BuildPseudoSectionsTable(Render, extractedSections,
							section => Render.UriHelper.UriForInclusion(section, Node),
							(section, prop) => Render.UriHelper.UriForInclusion(section, prop, Node)
					).Apply();
					Add(previewSection);
				}
			}
		}
		/// <summary>
		/// Builds the map for a fake child of this node's own object type and node type, with no
		/// parent type. Each property list is copied into a HashSet, so duplicate props collapse
		/// into one.
		/// </summary>
		public Dictionary<Section, IEnumerable<Prop>> GetSections(DatabaseObjectNode parent)
		{
			var main = new Dictionary<Section, IEnumerable<Prop>>();
			Dictionary<Section, IEnumerable<Prop>> allSections = GetChildRowFactory(Render, parent, SQLDocObjectType.None, Node.ObjectType, Node.NodeType).SectionsToProperties;
			foreach (var section in allSections.Keys)
			{
				var props = allSections[section];
				main[section] = new HashSet<Prop>(props);
			}
			return main;
		}

		public override string GetNodeTitle()
		{
			return TypeTextPlural;
		}

		public override void ExtractSummaryTableProperties()
		{
			// The summary row shows the node name linked to the node's page.
			Add(Prop.Name, LinkTo(Node, Run(Node.Name)));
		}

		public override void ExtractProperties() {}

		public override Content GetDescription()
		{
			return Empty();
		}

		public override Content GetContent()
		{
			Content content = GetContentRaw();
			// Quick links are added before the optional tree view, and BasicStyle runs last over
			// the whole result.
			content = ProcessSectionsAndAddQuickLinks(content);
			// The tree view is added only for standard (unframed) HTML output.
			if (Project.OutputStyle == OutputStyle.StandardHTML)
				content = AddTreeView(content);
			content = new BasicStyle().Apply(content);
			return content;
		}

		/// <summary>
		/// Rebuilds content with each Uses and UsedBy section replaced by an empty section that
		/// carries the same tag, so those sections map to no properties.
		/// </summary>
		class EmptyUsesAndUsedBy : ContentBuilder
		{
			readonly Rebuilder m_Rebuilder;

			public EmptyUsesAndUsedBy()
			{
				m_Rebuilder = new Rebuilder(this);
				m_Rebuilder.OnTag(Sections.Uses, delegate(Content c) { EmptySection(c); });
				m_Rebuilder.OnTag(Sections.UsedBy, delegate(Content c) { EmptySection(c); });
			}
			public Content Apply(params Content[] content)
			{
				m_Rebuilder.Rebuild(content);
				return ToContent();
			}
			private void EmptySection(Content content)
			{
				// The cast relies on the handler being registered only for the Uses and UsedBy
				// section tags.
				BeginSection((Section)content.Tag);
				EndSection();
			}
		}

		/// <summary>
		/// The fake object has empty strings in its text fields apart from the plural type text.
		/// Its parent is the real parent node, so extraction sees it placed in the tree.
		/// </summary>
		static Content CreateGenericChild(RenderContext renderContext, DatabaseObjectNode parentNode, SQLDocObjectType parentType, SQLDocObjectType objectType, DatabaseObjectNode.NodeTypes nodeLevel)
		{
			var fakeChildNode = new ObjectNode(new DatabaseObject("", "", SQLDocObjectTypeHelper.GetTextPlural(objectType), "", "", parentType, objectType),
				nodeLevel) { Parent = parentNode };
			// Uses and UsedBy share one empty dependency result, so extraction finds no
			// dependencies.
			fakeChildNode.UsedBy = fakeChildNode.Uses = new SQLDocDependencyResult();
			ExtractDatabaseObject childExtract = New(renderContext, fakeChildNode);

			// we require the 'raw content' so that the refresh regerates all subsections.
			childExtract.GetContentRaw();
			// The return value of GetContentRaw is ignored; the content is read back from the
			// extractor's own builder.
			Content childContent = childExtract.ToContent();
			childContent = new EmptyUsesAndUsedBy().Apply(childContent);
			return childContent;
		}

		Content GetObjectsTable()
		{
			ContentBuilder builder = new ContentBuilder();
			builder.BeginTable();
			// Every child must be an ObjectNode; otherwise the foreach cast throws
			// InvalidCastException.
			foreach (ObjectNode childNode in Node.Nodes)
			{
				// Each child gets its own extractor, which emits one row of summary properties
				// into its own content.
				var child = New(RenderContext, childNode);
				child.BeginRow();
				child.ExtractSummaryTableProperties();
				child.EndRow();
				builder.Add(child.ToContent());
			}
			builder.EndTable();
			return builder.ToContent();
		}

		/// <summary>
		/// Walks rendered content depth-first and records each section found with the properties
		/// tagged on the rows of its first child table.
		/// </summary>
		internal class PullPseudoSectionsIntoTable
		{
			public Dictionary<Section, IEnumerable<Prop>> SectionsToProperties { get; } = new Dictionary<Section, IEnumerable<Prop>>();

			public PullPseudoSectionsIntoTable(Content content)
			{
				Extract(content);
			}

			static bool IsEmpty(Content sectionContents)
			{
				if (sectionContents.IsEmpty() || sectionContents.Children.Count == 0)
					return true;
				return false;
			}

			static bool IsTable(Content sectionContents)
			{
				if (IsEmpty(sectionContents))
					return false;
				var tag =  sectionContents.Tag as Tag;
				if ((tag == Tags.Table || tag == Tags.PropertyTable || tag == Tags.AttributeTable || tag == Tags.HeaderlessPropertyTable)  && sectionContents.Children.Count > 0)
					return true;
				return false;
			}

			static List<Prop> GetProperties(Content sectionContents)
			{
				var result = new List<Prop>();
				foreach (var row in sectionContents.Children)
					result.Add((Prop)row.Tag);
				return result;
			}

			void Extract(Content content)
			{
				// Children are visited even after a section is stored, so nested sections are
				// recorded too.
				if (content.Tag.IsA(Tags.Section))
					StoreSection(content);
				foreach (var child in content.Children)
					Extract(child);
			}

			void StoreSection(Content section)
			{
				var tag = (Section)section.Tag;
				// Only the first child of a section is inspected.
				var sectionContents = section.Children.FirstOrDefault();

				// if it is missing, add an empty placeholder (dependencies only have Uses and UsedBy sections)
				if ((sectionContents == null) || IsEmpty(sectionContents) ||
				    tag == Sections.Description)
				{
					//Description is added here as well, but tagged as prop.NOTEXT and don't wish to overwrite that.
					//filter out Description section before creating table
					SectionsToProperties.Add(tag, new List<Prop>());
					return;
				}

				// Non-empty content that is not one of the four table tags adds no entry, so that
				// section is left out of the map.
				if (IsTable(sectionContents))
				{
					var properties = GetProperties(sectionContents);
					// Dictionary.Add throws ArgumentException if the same section tag is met twice
					// in one walk.
					SectionsToProperties.Add(tag, new List<Prop>(properties));
				}
			}
		}
	}
}
