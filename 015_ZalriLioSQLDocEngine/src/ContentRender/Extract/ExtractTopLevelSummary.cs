/*
 * Builds the summary table of include options for a node at project level or below. It starts with
 * two toggle rows for the Properties and SQL Script sections of the parent node. Then, for each
 * object-type node it lists, it adds a pair of collapsing rows. The first row shows the type's
 * icon and name, and the second holds that type's table of per-section include options. Which
 * nodes are listed, and how their URIs are built, depends on the level given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractTopLevelSummary : ContentBuilder
	{
		private readonly bool m_AddInheritanceIcons;
		private readonly DatabaseObjectNode.NodeTypes m_NodeLevel;
		private readonly DatabaseObjectNode m_ParentNode;
		private readonly RenderContext m_Render;

		public ExtractTopLevelSummary(RenderContext render, DatabaseObjectNode.NodeTypes nodeLevel,
		                              DatabaseObjectNode parentNode)
		{
			m_Render = render;
			m_NodeLevel = nodeLevel;
			m_ParentNode = parentNode;

			// Inheritance icons appear at every level except Project and Server. For example, at
			// Server this is false, but at Servers or Databases it is true.
			m_AddInheritanceIcons = m_NodeLevel != DatabaseObjectNode.NodeTypes.Project &&
			                        m_NodeLevel != DatabaseObjectNode.NodeTypes.Server;
		}

		public Content Apply()
		{
			// This one empty CSS class array is shared by both rows of every pair.
			string[] cssNo = new string[0];

			Begin(Tags.OptionsSummaryTable);
			{
				AddTopLevelSectionToggle(Sections.Properties);
				AddTopLevelSectionToggle(Sections.SQLScript);

				// The lambdas below capture this variable rather than its value, so when the
				// Databases case replaces it, every URI they build includes the database
				// collection.
				Func<Section, Prop, DatabaseObjectNode, Uri> uriGenerator =
					(section, prop, don) => m_Render.UriHelper.UriForInclusion(section, prop, don);

				IEnumerable<DatabaseObjectNode> nodesToLoop;
				switch (m_NodeLevel)
				{
					case DatabaseObjectNode.NodeTypes.Project:
					case DatabaseObjectNode.NodeTypes.Servers:
					case DatabaseObjectNode.NodeTypes.Server:
						// ToList runs the recursive walk once, instead of once for each
						// enumeration.
						nodesToLoop = GetAllObjectTypeNodes(Project.InclusionOption.DatabaseTree).ToList();
						break;
					case DatabaseObjectNode.NodeTypes.Databases:
						nodesToLoop = GetAllObjectTypeNodes(Project.InclusionOption.DatabaseTree).ToList();
						// At Databases level, m_ParentNode must be a DatabaseCollectionNode. If it
						// is not, the cast throws when the first URI is built.
						uriGenerator = (section, prop, don) =>
							m_Render.UriHelper.UriForInclusion(
								section,
								prop,
								((DatabaseCollectionNode) m_ParentNode).Collection,
								don);
						break;
					default:
						// At database level and below, the rows come from the direct children of
						// the database node, and these can include folders.
						nodesToLoop = m_ParentNode.GetDatabaseNode().Nodes;
						break;
				}
				foreach (var node in nodesToLoop)
				{
					var sections = ExtractFolder.GetSections(m_Render, node);

					// A folder is labelled by its folder type and any other node by its object
					// type. The label tags both rows of the pair.
					string objectType = node.NodeType != DatabaseObjectNode.NodeTypes.Folder
						                    ? node.ObjectType.ToString()
						                    : ((FolderNode) node).FolderType.ToString();

					Begin(new TaggedCollapsingTableRow(true, new[] {objectType}, cssNo));
					Begin(Tags.Group);
					if (node is TypedListNode)
						Add(ImageTagForType(node.ObjectType));
					else
						Add(Image("folder.png", node.Name));

					AddRun(" ");
					Add(Run(node.Name));
					End(); //Group
					AddRun("");
					End(); //Row

					// The body row passes the type label and the empty array in the opposite
					// argument positions to the header row above.
					Begin(new TaggedCollapsingTableRow(false, cssNo, new[] {objectType} ));
					Begin(Tags.OptionsSummaryTable);
					{
						// The last lambda decides which cells get an inheritance icon. All do when
						// icons are on; otherwise only SQL Script cells and the Properties
						// section's own toggle (prop null) do. For example, at Project level,
						// Properties with a named prop gives false.
						var collectionProps = new ExtractListOfObjects.BuildPseudoSectionsTable(
							m_Render,
							sections,
							section => uriGenerator(section, null, node),
							(section, prop) => uriGenerator(section, prop, node),
							(section, prop) => (m_AddInheritanceIcons ||
							                   section == Sections.SQLScript ||
							                   (section == Sections.Properties && prop == null))

							);
						// Only the children of the built table are copied, so its rows join this
						// nested table directly.
						foreach (var content in collectionProps.GetRows().Children)
							Add(content);
					}
					End(); //OptionsSummaryTable
					End(); //Row
				}
			}
			End(Tags.OptionsSummaryTable);

			return ToContent();
		}

		/// <summary>
		/// Yields TypedListNodes depth-first, descending into FolderNodes at any depth. Any other
		/// kind of child is treated as unreachable through Aver.NotReached.
		/// </summary>
		private static IEnumerable<DatabaseObjectNode> GetAllObjectTypeNodes(DatabaseObjectNode dbNode)
		{
			foreach (var node in dbNode.Nodes)
			{
				if (node is TypedListNode)
					yield return node;
				else if (node is FolderNode)
				{
					foreach (var nestedNode in GetAllObjectTypeNodes(node))
						yield return nestedNode;
				}
				else
					Aver.NotReached();
			}
		}

		private Content ImageTagForType(SQLDocObjectType type)
		{
			// The icon file is named after the enum value plus ".png". Its alternate text is the
			// type's plural name.
			return Image(type + ".png", SQLDocObjectTypeHelper.GetTextPlural(type));
		}

		/// <summary>
		/// The toggle's URI targets m_ParentNode itself, not one of the object types listed below
		/// it.
		/// </summary>
		private void AddTopLevelSectionToggle(Section section)
		{
			Begin(Tags.Row);
			AddTag(Prop.Name, Run(section.Title));
			Add(TaggedSectionToggle.GetSectionToggle(m_Render,
			                                         m_Render.UriHelper.UriForInclusion(section, m_ParentNode),
			                                         false, section.Name, true, m_AddInheritanceIcons));
			End();
		}
	}
}
