/*
 * Renders a queue page. Its activation, enqueue, receive and retention flags, reader limit and
 * execution settings fill the property table, with the owner, activation procedure, execute-as
 * principal and filegroup shown as links. The queue's services are listed through
 * ExtractExtraSections. Because the class implements IHasPermissions and IHasExtendedProperties,
 * the shared AddPermissions and AddExtendedProperties in ExtractObject also emit sections for it.
 */
using System;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractQueue : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
	{
		private readonly Queue m_Queue;
		/// <summary>
		/// Creates an instance of the ExtractQueue class
		/// </summary>
		/// <param name="render">Rendering object</param>
		/// <param name="node">Node to be extracted</param>
		public ExtractQueue(RenderContext render, ObjectNode node)
			: base(render, node)
		{
			m_Queue = (Queue)Item;
		}

		public ExtendedProperties ExtendedProperties
		{
			get { return m_Queue == null ? null : m_Queue.ExtendedProperties; }
		}

		public Permissions Permissions
		{
			// A null result from MaybeGetPermissions makes AddPermissions write a Permissions
			// section with no table.
			get { return MaybeGetPermissions(); }
		}

		public override void ExtractProperties()
		{
			// Without a queue, the same ten property names are passed, in the same order as below,
			// with no values.
			if (m_Queue == null)
			{
				Add(Prop.Owner, Prop.ActivationEnabled, Prop.ActivationProcedure, Prop.EnqueueEnabled, Prop.ExecuteAs, Prop.ExecuteAsOwner, Prop.FileGroup, Prop.MaxReaders,Prop.ReceiveEnabled,Prop.RetentionEnabled);
				return;
			}
			Add(Prop.Owner, LinkToOwner(m_Queue.Owner));
			Add(Prop.ActivationEnabled, m_Queue.ActivationEnabled);
			Add(Prop.ActivationProcedure, LinkToSQLCompareObject(m_Queue.ActivationProcedure, SQLDocObjectType.StoredProcedure));
			Add(Prop.EnqueueEnabled, m_Queue.EnqueueEnabled);
			Add(Prop.ExecuteAs, LinkToSQLCompareObjectName(m_Queue.ExecuteAs));
			// The ExecuteAsOwner row shows the execute-as kind, such as OWNER, while the ExecuteAs
			// row links the named principal.
			Add(Prop.ExecuteAsOwner, GetExecuteAsType(m_Queue.ExecuteAsType));
			Add(Prop.FileGroup, LinkToSQLCompareObject(m_Queue.FileGroup, SQLDocObjectType.FileGroup));
			Add(Prop.MaxReaders, m_Queue.MaxReaders.ToString());
			Add(Prop.ReceiveEnabled, m_Queue.ReceiveEnabled);
			Add(Prop.RetentionEnabled, m_Queue.RetentionEnabled);
		}

		public override void ExtractExtraSections()
		{
			// A missing queue passes null to AddServices.
			AddServices(m_Queue == null ? null : m_Queue.Services);
		}

		/// <summary>
		/// Maps the five known kinds to upper-case keywords. Any other value falls back to its enum
		/// member name, and Enum.GetName gives null for a value that no member defines.
		/// </summary>
		private string GetExecuteAsType(ExecuteAs executeAs)
		{
			switch (executeAs)
			{
				case ExecuteAs.Caller:
					return "CALLER";
				case ExecuteAs.Dbo:
					return "DBO";
				case ExecuteAs.Guest:
					return "GUEST";
				case ExecuteAs.Owner:
					return "OWNER";
				case ExecuteAs.User:
					return "USER";
			}
			return Enum.GetName(typeof(ExecuteAs), executeAs);
		}

	}
}
