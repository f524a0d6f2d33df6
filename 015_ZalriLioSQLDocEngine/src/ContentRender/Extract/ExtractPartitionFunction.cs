/*
 * Renders a partition function page: the owner and the range side go in the property table, and
 * the boundary values become a Values list, added through the ExtractExtraSections hook. The item
 * is cast once in the constructor, and each member checks it for null.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractPartitionFunction : ExtractDatabaseObject, IHasExtendedProperties
	{
		private readonly PartitionFunction m_PartitionFunction;
		public const string NullString = "NULL";

		/// <summary>
		/// Creates an instance of the ExtractPartitionFunction class
		/// </summary>
		/// <param name="render">Rendering object</param>
		/// <param name="node">Node to be extracted</param>
		public ExtractPartitionFunction(RenderContext render, ObjectNode node)
			: base(render, node)
		{
			m_PartitionFunction = (PartitionFunction) Item;
		}

		public ExtendedProperties ExtendedProperties
		{
			get { return m_PartitionFunction == null ? null : m_PartitionFunction.ExtendedProperties; }
		}

		public override void ExtractProperties()
		{
			if (m_PartitionFunction != null)
			{
				Add(Prop.Owner, LinkToOwner(m_PartitionFunction.Owner));
				// Range reads Right when OnRight is set, otherwise Left.
				Add(Prop.Range, m_PartitionFunction.OnRight ? "Right" : "Left");
			}
			else
				Add(Prop.Owner, Prop.Range);
		}

		public override void ExtractExtraSections()
		{
			AddValues();
		}

		private void AddValues()
		{
			BeginSection(Sections.Values);
			BeginList();
			// Values is cast to an object array, and a null element is written as NullString, so a
			// NULL boundary shows as the text NULL. The list is opened and closed even with no
			// function, which leaves an empty Values section.
			if (m_PartitionFunction != null)
				foreach (var value in (object[]) m_PartitionFunction.Values)
					AddRun(value == null ? NullString : value.ToString());
			End();
			EndSection();
		}
	}
}
