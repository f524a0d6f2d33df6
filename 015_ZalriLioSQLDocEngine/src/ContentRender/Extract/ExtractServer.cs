/*
 * Builds the documentation page for a server node. ExtractBody writes a name-sorted, linked list
 * of the selected databases, then three property tables filled by queries through the project's
 * SQL query executor, then a trusted-assembly table. In preview mode it also adds a summary of
 * sections to include. Each property table goes through ExtractPropertiesSection, which catches a
 * failing query and prints its message inside that section, so the later sections are still
 * written. The inherited property, summary and description hooks are left empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Attributes;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractServer : ExtractStandardNode<ServerNode>
    {
        public ExtractServer(RenderContext render, ServerNode node)
            : base(render, node)
        {
        }

        public override void ExtractBody()
        {
            AddDatabases();


            // The delegate type takes a ContentBuilder, so this binds to
            // ExtractProperties(ContentBuilder), not to the empty parameterless override.
            ExtractPropertiesSection(Sections.ServerProperties, ExtractProperties);
            ExtractPropertiesSection(Sections.ServerSettings, ExtractSettings);
            ExtractPropertiesSection(Sections.AdvancedServerSettings, ExtractAdvancedSettings);
            ExtractTrustedAssemblyList();

            if (IsPreview)
            {
                BeginSection(Sections.SectionsToInclude);
                var ets = new ExtractTopLevelSummary(Render, DatabaseObjectNode.NodeTypes.Project, Node);
                Add(ets.Apply());
                EndSection();
            }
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
        /// Fills the given builder with one row per basic server property, mapping each key to a
        /// Prop through Prop.GetProp. ExtractPropertiesSection supplies a builder with a
        /// PropertyTable already begun.
        /// </summary>
        public void ExtractProperties(ContentBuilder mb)
        {
            var serverProperties = Render.Project.SQLQueryExecutor.GetBasicServerProperties(Project);

            foreach (var keyValuePair in serverProperties)
            {
                mb.Add(Prop.GetProp(keyValuePair.Key), keyValuePair.Value);
            }
        }

        protected override Content GetIcon()
        {
            return Image("ntServer.png", "Server");
        }

        protected override void AddDescription()
        {
        }

        #region Helpers

        /// <summary>
        /// Wraps the rows from extractSettings in a PropertyTable builder and adds them as one
        /// piece of content. If extractSettings throws, the partly built table is dropped and the
        /// error text is added instead. EndSection runs on both paths, so the section is always
        /// closed.
        /// </summary>
        private void ExtractPropertiesSection(Section section, Action<ContentBuilder> extractSettings)
        {
            BeginSection(section);
            try
            {
                var settingsTable = new ContentBuilder();
                settingsTable.Begin(Tags.PropertyTable);
                extractSettings(settingsTable);
                settingsTable.End();
                Add(settingsTable.ToContent());
            }
            catch (Exception ex)
            {
                AddRun("Error fetching properties from server\n" + ex.Message);
            }
            EndSection();
        }

        private void ExtractAdvancedSettings(ContentBuilder cb)
        {
            var serverSettings = Render.Project.SQLQueryExecutor.GetAdvancedServerSettings(Project);
            foreach (var keyValuePair in serverSettings)
            {
                cb.Add(Prop.GetProp(keyValuePair.Key), keyValuePair.Value);
            }
        }

        private void ExtractSettings(ContentBuilder cb)
        {
            var serverSettings = Render.Project.SQLQueryExecutor.GetBasicServerSettings(Project);
            foreach (var keyValuePair in serverSettings)
            {
                cb.Add(Prop.GetProp(keyValuePair.Key), keyValuePair.Value);
            }
        }

        private void ExtractTrustedAssemblyList()
        {
            // ToList enumerates the result once, so Any and the loop below work on the same rows.
            var trustedAssemblies = Render.Project.SQLQueryExecutor.GetTrustedAssemblies(Project).ToList();

            // With no trusted assemblies, no section heading is written at all, unlike the
            // database list, which always appears.
            if( trustedAssemblies.Any() )
            {
                BeginSection(Sections.TrustedAssemblies);
                BeginTable();
                foreach( var trustedAssembly in trustedAssemblies )
                {
                    BeginRow();
                    Add(Prop.Hash, trustedAssembly.Hash);
                    Add(Prop.TrustedAssemblyDescription, trustedAssembly.Description);
                    Add(Prop.CreateDate, trustedAssembly.CreateDate.ToString(CultureInfo.CurrentCulture));
                    Add(Prop.CreatedBy, trustedAssembly.CreatedBy);
                    EndRow();
                }
                EndTable();
                EndSection();
            }
        }

        /// <summary>
        /// Flattens each database collection child of the server into its databases, sorted by
        /// Name, and writes each one as an icon plus a link labelled with DatabaseName. The section
        /// is tagged with the count. An empty selection prints a notice inside the list instead of
        /// leaving it blank.
        /// </summary>
        private void AddDatabases()
        {
            var databaseNodes = new List<DatabaseNode>(Node.Nodes.
                Cast<DatabaseCollectionNode>().
                SelectMany((dcn) => dcn.Nodes).
                OrderBy((node) => node.Name).
                Cast<DatabaseNode>());

            Begin(new TaggedDatabasesSection(databaseNodes.Count));
            BeginList();

            if (!databaseNodes.Any())
            {
                AddRun("No databases selected.");
            }
            else
            {
                foreach (var databaseNode in databaseNodes)
                {
                    Begin();
                    Add(Image("Database.png", "Database"));
                    AddRun(" ");
                    Add(LinkTo(databaseNode, Run(databaseNode.DatabaseName)));
                    End();
                }
            }

            EndList();
            End();
        }
        #endregion
    }
}
