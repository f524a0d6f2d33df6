/*
 * Documents a message contract. It adds no property rows, then a table of message usages and a
 * list of the services that use the contract. ExtractExtraSections drives both sections in that
 * order.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Prop = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractContract : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
	{
		public ExtractContract(RenderContext render, ObjectNode node)
			: base(render, node)
		{
			m_Contract = (Contract)Item;
		}
		public ExtendedProperties ExtendedProperties
		{
			get { return m_Contract == null ? null : m_Contract.ExtendedProperties; }
		}
		public Permissions Permissions
		{
			get { return MaybeGetPermissions(); }
		}
		public override void ExtractProperties()
		{
		}
		public void AddMessageUsages()
		{
			// The section and table are emitted even without a contract. Each usage adds a row
			// with a link to its message type and the two send flags.
			BeginSection(Sections.MessageUsages);
			BeginTable();
			if (m_Contract != null)
			{
				foreach (MessageUsage mu in m_Contract.Usages)
				{
					BeginRow();
					Add(Prop.MessageType, LinkToSQLCompareObjectName(mu.MessageType));
					Add(Prop.SentByInitiator, mu.SentByInitiator);
					Add(Prop.SentByTarget, mu.SentByTarget);
					EndRow();
				}
			}
			EndTable();
			EndSection();
		}

		public override void ExtractExtraSections()
		{
			AddMessageUsages();
			// Passes null services when the contract is missing.
			AddServices(m_Contract == null ? null : m_Contract.Services);
		}

		private readonly Contract m_Contract;
	}
}
