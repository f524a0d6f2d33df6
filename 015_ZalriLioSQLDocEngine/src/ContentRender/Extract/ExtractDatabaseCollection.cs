/*
 * Builds the page for a node that groups databases: a folder icon, the node's own name as the
 * title, and a body that lists each child database with a link to its page. The description and
 * property hooks are left empty, so the page has only the database list and, in preview, a summary
 * section. The list is built inside a tagged section that records how many child nodes there are.
 * It is sorted by name so the output order does not depend on the order of the tree.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using Style = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Style;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractDatabaseCollection : ExtractStandardNode<DatabaseCollectionNode>
    {
        /// <summary>
        /// The collection item behind the node; only its text form is used, as the icon's caption.
        /// </summary>
        readonly DatabaseCollection m_Collection;
        /// <summary>
        /// Taken from the render context in the constructor but not read anywhere in this class.
        /// </summary>
        readonly IProject m_Project;

        public ExtractDatabaseCollection(RenderContext render, DatabaseCollectionNode node)
            : base(render, node)
        {
            m_Project = render.Project;
            m_Collection = node.Collection;
        }

        public override void ExtractBody()
        {
            AddDatabases();
        }

        public override string GetNodeTitle()
        {
            return Node.Name;
        }

        public override Content GetDescription()
        {
            return Empty();
        }

        public override void ExtractProperties()
        {
        }

        public override void ExtractSummaryTableProperties()
        {
        }

        /// <summary>
        /// The icon's alternate text comes from the collection's ToString, not from the node name.
        /// </summary>
        protected override Content GetIcon()
        {
            return Image("folder32.png", m_Collection.ToString());
        }

        protected override void AddDescription()
        {
        }

        void AddDatabases()
        {
            // The section tag carries the raw child count, taken before the list is filtered or
            // sorted.
            Begin(new TaggedDatabasesSection(Node.Nodes.Count));
            // The query casts every child node to DatabaseNode, so any child of another type would
            // raise an invalid-cast error here.
            var databases = new List<DatabaseNode>(from DatabaseNode node in Node.Nodes orderby node.Name select node);

            BeginList();
            // An empty collection still gets the list, holding a single placeholder line in place
            // of database entries.
            if (!databases.Any())
            {
                AddRun("No databases selected.");
            }
            else
            {
                foreach (DatabaseNode d in databases)
                {
                    // Each database gets its own inner block: an icon, a space and a link whose
                    // text is the database name.
                    Begin();
                    Add(Image("Database.png", "Database"));
                    AddRun(" ");
                    Add(LinkTo(d, Run(d.DatabaseName)));
                    End();
                }
            }
            EndList();
            End();

            //summary
            if (IsPreview)
            {
                // Only previews get the summary of top-level objects, built by a separate
                // extractor for the Databases node type and added as finished content.
                BeginSection(Sections.SectionsToInclude);
                var extractTopLevelSummary = new ExtractTopLevelSummary(Render, DatabaseObjectNode.NodeTypes.Databases, Node);
                Add(extractTopLevelSummary.Apply());
                EndSection();
            }
        }
    }
}
