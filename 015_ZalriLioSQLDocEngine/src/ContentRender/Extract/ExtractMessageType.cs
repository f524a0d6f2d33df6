/*
 * Extracts a message type's documented properties (owner link, validation mode and XML schema
 * collection link) and exposes its extended properties and permissions through the interfaces it
 * implements.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Styling;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractMessageType : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
	{
		private readonly MessageType m_MessageType;
		public ExtractMessageType(RenderContext render, ObjectNode node) : base(render, node)
		{
			// A null Item leaves the field null, and the members below treat that as missing.
			m_MessageType = (MessageType)Item;
		}

		public ExtendedProperties ExtendedProperties
		{
			get { return m_MessageType == null ? null : m_MessageType.ExtendedProperties; }
		}

		public Permissions Permissions
		{
			get { return MaybeGetPermissions(); }
		}


		public override void ExtractProperties()
		{
			MessageType mt = m_MessageType;
			if (mt != null)
			{
				Add(Prop.Owner, LinkToOwner(mt.Owner));
				Add(Prop.Validation, GetValidationString(mt.Validation));
				Add(Prop.XMLSchemaCollection, LinkToSQLCompareObjectName(mt.XmlCollection));
			}
			else
			{
				// With no message type, the three properties are added with no values.
				Add(Prop.Owner, Prop.Validation, Prop.XMLSchemaCollection);
			}
		}

		private string GetValidationString(MessageTypeValidation validation)
		{
			// Well_Formed_XML is shown as "XML"; any other value prints its enum member name.
			if (validation == MessageTypeValidation.Well_Formed_XML)
				return "XML";
			else
				return validation.ToString();
		}
	}
}
