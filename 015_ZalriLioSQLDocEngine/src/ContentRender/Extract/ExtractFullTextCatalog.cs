/*
 * Renders a full-text catalog's page: its owner, default and accent-sensitivity flags, file group
 * and path, plus a Tables section linking to each table the catalog covers. When the node has no
 * catalog object, the property keys are still added without catalog values, and the Tables section
 * is written with an empty list.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractFullTextCatalog : ExtractDatabaseObject, IHasPermissions
    {
        private readonly FullTextCatalog m_FullTextCatalog;

        public ExtractFullTextCatalog(RenderContext render, ObjectNode node)
            : base(render, node)
        {
            m_FullTextCatalog = (FullTextCatalog) Item;
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            if (m_FullTextCatalog != null)
            {
                Add(Prop.Owner, LinkToOwner(m_FullTextCatalog.Owner));
                Add(Prop.Default, m_FullTextCatalog.IsDefault);
                Add(Prop.AccentSensitive, m_FullTextCatalog.IsAccentSensitive);
                Add(Prop.FileGroup, m_FullTextCatalog.FileGroup);
                Add(Prop.Path, m_FullTextCatalog.Path);
            }
            else
            {
                Add(Prop.Owner, Prop.Default, Prop.AccentSensitive, Prop.Path);
            }
        }

        public override void ExtractExtraSections()
        {
            AddTables();
        }

        private void AddTables()
        {
            BeginSection(Sections.Tables);
            BeginList();

            if (m_FullTextCatalog != null)
            {
                // Views in the catalog are skipped; only Table instances get a link.
                foreach (ViewTableSuperClass viewOrTable in m_FullTextCatalog.ViewsAndTables)
                {
                    if (viewOrTable is Table)
                    {
                        Add(LinkToSQLCompareObjectName(viewOrTable));
                    }
                }
            }

            // End closes the list opened by BeginList and EndSection closes the Tables section;
            // both run even when there is no catalog.
            End();
            EndSection();
        }
    }
}
