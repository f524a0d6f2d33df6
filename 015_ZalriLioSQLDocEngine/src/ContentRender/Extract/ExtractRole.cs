/*
 * Base for role pages: the property table holds only the owner, and the role's members are listed
 * as links in a Members section. Extended properties and database-level permissions are read from
 * the role, and each returns null when there is no role.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Descriptions;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal abstract class ExtractRole : ExtractDatabaseObject, IHasExtendedProperties, IHasDatabaseLevelPermissions
	{
		protected readonly Role Role;

		/// <summary>
		/// Creates an instance of the ExtractRole class
		/// </summary>
		/// <param name="render">Rendering object</param>
		/// <param name="node">Node to be extracted</param>
		protected ExtractRole(RenderContext render, ObjectNode node)
			: base(render, node)
		{
			Role = (Role)Item;
		}

		public DatabaseLevelPermissions DatabaseLevelPermissions
		{
			get
			{
				if (Role == null)
					return null;
				return Role.DatabaseLevelPermissions;
			}
		}

		public ExtendedProperties ExtendedProperties
		{
			get
			{
				if (Role == null)
					return null;
				return Role.ExtendedProperties;
			}
		}

		/// <summary>
		/// System roles, like a missing role, yield no extended property info. ExtractObject's
		/// GetDescription then returns empty content instead of a description.
		/// </summary>
		public override ExtendedPropertyInfo GetExtendedPropertyInfo()
		{
			if (Role == null || Role.IsSystemObject)
				return null;
			return base.GetExtendedPropertyInfo();
		}

		public override void ExtractProperties()
		{
			ExtractOwnerProperty();
		}

		public override void ExtractExtraSections()
		{
			AddSection(Sections.Members, ExtractMembers);
		}

		private void ExtractMembers()
		{
			BeginList();
		    // BeginList and EndList still pair up without a role, producing an empty member list.
		    if (Role != null)
		    {
		        foreach (var member in Role.Members)			
		            Add(LinkToSQLCompareObjectName(member));			
		    }
			
			EndList();
		}

	}
}
