/*
 * Renders a folder of the object tree as a document page. ExtractBody writes one summary row for
 * each child folder or typed list, each row made by a separate child extractor. In preview mode it
 * then appends a table of the sections and properties that can be chosen for inclusion.
 * GetSections works out that set by recursing through child folders down to typed lists and
 * intersecting their results, so a section or property survives only if every descendant list
 * offers it. A folder adds no properties and no description of its own.
 */
using System;
using System.Collections.Generic;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractFolder : ExtractStandardNode<FolderNode>
    {
        public ExtractFolder(RenderContext render, FolderNode node)
            : base(render, node)
        {
        }

        public override string TypeImage
        {
            get { return "folder32.png"; }
        }

        /// <summary>
        /// Entry point for any tree node: folders and typed lists get their own section sets, and
        /// any other node type gets an empty dictionary rather than null.
        /// </summary>
        public static Dictionary<Section, IEnumerable<Prop>> GetSections(RenderContext render, DatabaseObjectNode parent)
        {
            if (parent is FolderNode)
                return new ExtractFolder(render, (FolderNode) parent).GetSections();

            if (parent is TypedListNode)
                return new ExtractListOfObjects(render, (TypedListNode) parent).GetSections(parent);

            return new Dictionary<Section, IEnumerable<Prop>>();
        }


        public override void ExtractBody()
        {
            AddRun("\n");

            Begin(Sections.Objects);
            //  Build the object type table
            BeginTable();

            // Children that are neither folders nor typed lists produce no row.
            foreach (var child in Node.Nodes)
            {
                if (child is FolderNode)
                    ExtractFolderRow((FolderNode) child);
                else if (child is TypedListNode)
                    ExtractFolderRow((TypedListNode) child);
            }

            EndTable();
            End();


            //  Extract any other disclosure info we might want
            if (Render.IsPreview)
            {
                // Computed only for preview; the Begin calls below are closed in reverse order,
                // and EndSection closes the SectionsToInclude block.
                var sections = this.GetSections();

                Begin(Sections.SectionsToInclude);
                Begin(Style.SectionContents);
                Begin(Tags.OptionsSummaryTable);
                // The two callbacks give the inclusion link for a whole section and for one
                // property within a section, both scoped to this folder.
                var builder = new ExtractListOfObjects.BuildPseudoSectionsTable(Render, sections, s => Render.UriHelper.UriForInclusion(s, Node),
                                                               (s, p) => Render.UriHelper.UriForInclusion(s, p, Node));
                foreach (var row in builder.GetRows().Children)
                {
                    Add(row);
                }
                End(Tags.OptionsSummaryTable);
                End(Style.SectionContents);
                EndSection();
            }
        }

        public Dictionary<Section, IEnumerable<Prop>> GetSections()
        {
            Dictionary<Section, IEnumerable<Prop>> results = null; //  Union of sections in all child folders

            foreach (var node in Node.Nodes)
            {
                Dictionary<Section, IEnumerable<Prop>> sections;

                if (node is FolderNode)
                    sections = new ExtractFolder(Render, (FolderNode) node).GetSections();
                else if (node is TypedListNode)
                    sections = new ExtractListOfObjects(Render, (TypedListNode) node).GetSections((TypedListNode) node);
                else
                    throw new InvalidOperationException();

                // The first child's dictionary becomes the accumulator, and each later one is
                // intersected into it; a folder with no children returns null. Example: child A
                // gives Columns {Name, Type} and Indexes {Name}, child B gives Columns {Name}; the
                // result is Columns {Name}, and Indexes is dropped.
                if (results == null)
                    results = sections;
                else if (sections != null)
                    MergeSections(results, sections, union: false);
            }

            return results;
        }


        public override string GetNodeTitle()
        {
            return Node.Name;
        }

        public override void ExtractSummaryTableProperties()
        {
            Add(Prop.Name, LinkTo(Node, new[] {Run(Node.Name)}));
        }

        public override void ExtractProperties()
        {
        }


        public override Content GetDescription()
        {
            //  Can't document a folder
            return Empty();
        }

		private static void MergeSections(Dictionary<Section, IEnumerable<Prop>> result, Dictionary<Section, IEnumerable<Prop>> sections, Boolean union = true)
		{
		    foreach (var section in sections.Keys)
			{
			    if (result.ContainsKey(section))
			    {
			        // Values in result must be HashSet<Prop> or this cast throws; in union mode,
			        // keys new to result are taken over as they are.
			        var resultSet = (HashSet<Prop>) result[section];
					if (union)
					{
						resultSet.UnionWith(sections[section]);
					}
					else
					{
						resultSet.IntersectWith(sections[section]);
					}

			    }
			    else
			    if (union)
			    {
			        result[section] = sections[section];
			    }
			}

			if (!union)
			{
				// exclude anything in result which wasn't in sections
				List<Section> extraKeys = new List<Section>();
				foreach (Section key in result.Keys)
				{
					if (!sections.ContainsKey(key)) extraKeys.Add(key);
				}
				foreach (Section key in extraKeys)
				{
					result.Remove(key);
				}
			}
		}

        private void ExtractFolderRow(TypedListNode child)
        {
            ExtractListOfObjects extract = ExtractFolder.New(RenderContext, child);
            extract.BeginRow();
            extract.ExtractSummaryTableProperties();
            extract.EndRow();
            Add(extract.ToContent());
        }

        /// <summary>
        /// A new extractor for the child builds the row, so its name and link come from the child
        /// node; the finished content is then added to this folder's table.
        /// </summary>
        private void ExtractFolderRow(FolderNode child)
        {
            ExtractFolder extract = ExtractFolder.New(RenderContext, child);
            extract.BeginRow();
            extract.ExtractSummaryTableProperties();
            extract.EndRow();
            Add(extract.ToContent());
        }
    }
}
