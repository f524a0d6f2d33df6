/*
 * Renders a partition scheme page: the owner and a link to its partition function fill the
 * property table, and each filegroup becomes a linked entry in a FileGroups list, emitted through
 * ExtractExtraSections.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractPartitionScheme : ExtractDatabaseObject, IHasExtendedProperties
	{
		private readonly PartitionScheme m_PartitionScheme;

		public ExtractPartitionScheme(RenderContext render, ObjectNode node)
			: base(render, node)
		{
			m_PartitionScheme = (PartitionScheme) Item;
		}

		public ExtendedProperties ExtendedProperties 
		{ 
			get { return m_PartitionScheme == null ? null : m_PartitionScheme.ExtendedProperties; } 
		}

		public override void ExtractProperties()
		{
			if (m_PartitionScheme != null)
			{
				Add(Prop.Owner, LinkToOwner(m_PartitionScheme.Owner));
				Add(Prop.Function, LinkToSQLCompareObjectName(m_PartitionScheme.Function));
			}
			else
				Add(Prop.Owner, Prop.Function);
		}

		public void AddFileGroups()
		{
			BeginSection(Sections.FileGroups);
			BeginList();
			// Each filegroup name serves as both the link target and the link text. The list is
			// still opened and closed when there is no scheme, leaving an empty section.
			if (m_PartitionScheme != null)
				foreach (var name in m_PartitionScheme.FileGroups)
					Add(LinkToSQLCompareObject(name, name));
			End();
			EndSection();
		}

		public override void ExtractExtraSections()
		{
			AddFileGroups();
		}
	}
	
}
