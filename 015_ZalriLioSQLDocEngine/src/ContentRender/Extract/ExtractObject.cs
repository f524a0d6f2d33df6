using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Model;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Descriptions;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Index = ZalriLio.SQLCompare.Engine.Index;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	/// <summary>
	/// Base for extracting a single database object; subclasses opt into permission and
	/// extended-property sections by implementing IHasPermissions or IHasExtendedProperties.
	/// </summary>
	internal abstract class ExtractObject<T> : ExtractStandardNode<T>
		where T : DatabaseObjectNode
	{
		/// <summary>
		/// Creates an instance of the ExtractObject class
		/// </summary>
		/// <param name="render">Rendering object</param>
		/// <param name="node">Node to be extracted</param>
		protected ExtractObject(RenderContext render, T node)
			: base(render, node)
		{
			Item = node.SqlCompareObject;
		}

		/// <summary>
		/// Gets the object set during construction
		/// </summary>
		public object Item { get; }

		/// <summary>
		/// Extracts additional sections specific to the object type
		/// </summary>
		public virtual void ExtractExtraSections()
		{
		}	
		
		/// <summary>
		/// Add a content produced by the child class to contents
		/// </summary>
		public virtual void AddProperties()
		{
			BeginSection(Sections.Properties);
			Begin(Tags.PropertyTable);
			ExtractProperties();
			End();
			EndSection();
		}

		/// <summary>
		/// Extracts permissions. Shouldn't be overriden.
		/// </summary>
		[DoNotCaptureVariables]
		public void AddPermissions()
		{
			// This method may be misleading because it cannot be overriden. The extraction of permissions can be 
			// overriden and disabled by overriding the property <see cref="Permissions"/> to return a null
			var hasPermissions = this as IHasPermissions;
			// Objects whose extractor does not implement IHasPermissions get no Permissions
			// section at all, not even an empty heading.
			if (hasPermissions == null)
				return;

			BeginSection(Sections.Permissions);
			var permissions = hasPermissions.Permissions;
			// A null or empty permission list still emits the section heading, but with no table.
			if (permissions != null && permissions.Any())
			{
				BeginTable();
				foreach (var p in permissions)
				{
					BeginRow();
					Add(Prop.Type, p.StatementType.ToString());
					Add(Prop.Action, p.PermissionLevel.ToString());
					Add(Prop.OwningPrincipal, LinkToOwner(p.Principal));
					Add(Prop.Columns, ConcatenateFields(p.Fields));
					EndRow();
				}
				EndTable();
			}
			EndSection();
		}

		/// <summary>
		/// Extracts extended properties. Shouldn't be overriden. 
		/// </summary>
		public void AddExtendedProperties()
		{
			var hasExtendedProperties = this as IHasExtendedProperties;
			if (hasExtendedProperties == null)
				return;

			var extendedProperties = hasExtendedProperties.ExtendedProperties;

			BeginSection(Sections.ExtendedProperties);
			// The table is always opened, so a null property list yields an empty table rather
			// than no section.
			BeginTable();
			if (extendedProperties != null)
			{
				foreach (var p in extendedProperties)
				{
					// MS_Description is shown as the object's description elsewhere, so it is left
					// out of this table to avoid listing it twice.
					if (p.Name == "MS_Description") continue;
					// Properties whose names start with MS_DiagramPane are skipped and never
					// appear in the table.
					if (p.Name.StartsWith("MS_DiagramPane")) continue;

					BeginRow();
					Add(Prop.Name, p.Name);
					Add(Prop.Level2Type, p.Level2Type);
					Add(Prop.Level2Name, p.Level2Name);
					string value = null;
					// A database NULL is shown as an empty value rather than as its type's text
					// form.
					if (p.Value != null && p.Value.GetSQLTypeString() != "DBNull")
						value = p.Value.ToString();
					Add(Prop.Value, value);
					EndRow();
				}
			}
			EndTable();
			EndSection();
		}

		/// <summary>
		/// Concatenates a list of fields. 
		/// </summary>
		/// <param name="fields"></param>
		/// <returns></returns>
		protected string ConcatenateFields(Fields fields)
		{
			if (fields == null)
				return string.Empty;
			return string.Join(", ", fields.Select(field => field.Name));
		}

		/// <summary>
		/// Concatenate a list of <see cref="IndexField"/>s
		/// </summary>
		protected string ConcatenateFields(IEnumerable<IndexField> fields)
		{
			if (fields == null)
				return string.Empty;
			// Descending index fields get a suffix, e.g. fields A and B (descending) give "A, B
			// DESC".
			return string.Join(", ", fields.Select(field => field.Name + (field.Descending ? " DESC" : "")));
		}

		/// <summary>
		/// Get description for a node, or otherwise an empty Content if there is no description.
		/// Shouldn't be overriden.
		/// </summary>
		/// <returns></returns>
		public override Content GetDescription()
		{
			var description = GetDescriptionObject();
			// No description source gives empty content rather than null, so callers can add the
			// result directly.
			if (description != null)
				return GetDescriptionContent(description);
			return Empty();
		}

		/// <summary>
		/// Returns a description for the extracted object, taken from the usual extended property.
		/// </summary>
		/// <returns>Description</returns>
		private Description GetDescriptionObject()
		{
			IHasExtendedProperties hasExtendedProperties = this as IHasExtendedProperties;
			if (hasExtendedProperties == null)
				return null;
			var extendedPropertyInfo = hasExtendedProperties.GetExtendedPropertyInfo();
			if (extendedPropertyInfo == null)
				return null;
			return new Description(Render, extendedPropertyInfo, Node, hasExtendedProperties.ExtendedProperties);
		}

		/// <summary>
		/// Creates a link to an external file outside the SqlDoc library, in the form of URI (including extra)
		/// </summary>
		/// <param name="uri">Link target URI</param>
		/// <param name="title">Title of link</param>
		/// <returns>Element (as a Content structure) that contains the link</returns>
		protected Content LinkToSpecial(Uri uri, string title, params Content[] contents)
		{
			// The URI is written out as its absolute form, so it must not be a relative URI.
			return LinkToExternal(uri.AbsoluteUri, title, contents);
		}

		/// <summary>
		/// Get a description for an index. Checks whether it is a constraint, otherwise calls GetDescriptionForChild()
		/// </summary>
		protected Content GetDescriptionForIndex(SQLDocObjectType indexType, Index index)
		{
			var relationalIndex = index as RelationalIndex;
			// Only primary keys and unique constraints can carry the description on the
			// constraint, so only they need both lookups.
			if (relationalIndex != null)
				if (relationalIndex.PrimaryKey || relationalIndex.UniqueConstraint)
					return GetDescriptionForIndexThatIsAConstraint(indexType, index.Name);
			return GetDescriptionForChild(indexType, index.Name);
		}

		/// <summary>
		/// Returns a description for an index that has as constraint. This is an object that has a description stored in two 
		/// different places: as a constraint, and as an index. (Extended properties can be tagged to either, but not both.)
		/// </summary>
		/// <param name="indexType">Type of the index (unique/non-unique)</param>
		/// <param name="indexName">Simple name of the index (as in name in database)</param>
		/// <returns></returns>
		protected Content GetDescriptionForIndexThatIsAConstraint(SQLDocObjectType indexType, string indexName)
		{
			var extractedObject = (IDatabaseObject)Item;
			// This cast throws if a subclass calls this method without implementing
			// IHasExtendedProperties.
			var thisHasExtendedProperties = (IHasExtendedProperties)this;

			var indexPropInfo = ExtendedPropertyHelper.GetExtendedPropertyInfo(ServerName, DatabaseName, Type, extractedObject.Owner, extractedObject.Name, indexType, indexName);
			var constraintPropInfo = ExtendedPropertyHelper.GetExtendedPropertyInfo(ServerName, DatabaseName, Type, extractedObject.Owner, extractedObject.Name, "CONSTRAINT", indexName);
			// Empty content is returned only when neither the index nor the constraint form has
			// property info; either one alone is enough.
			if (indexPropInfo == null && constraintPropInfo == null)
				return Empty();
			var descriptionObject = new DescriptionForIndexWhichIsAConstraint(Render, indexPropInfo, constraintPropInfo, Node, indexType, indexName, thisHasExtendedProperties.ExtendedProperties);
			return GetDescriptionContent(descriptionObject);
		}

		/// <summary>
		/// Get a description for a child object
		/// </summary>
		/// <param name="type2">The child type (e.g. INDEX, COLUMN, CONSTRAINT)</param>
		/// <param name="name2">Child name (e.g. index name, column name, etc)</param>
		/// <returns>Description</returns>
		protected Content GetDescriptionForChild(SQLDocObjectType type2, string name2)
		{
			var extractedObject = (IDatabaseObject)Item;
			var p = ExtendedPropertyHelper.GetExtendedPropertyInfo(ServerName, DatabaseName, Type, extractedObject.Owner, extractedObject.Name, type2, name2);
			if (p == null)
				return Empty();
			// Like the index-constraint case, this requires the extractor to implement
			// IHasExtendedProperties.
			var extractedObjectHasExtendedProperties = (IHasExtendedProperties)this;
			var descriptionObject = new ChildDescription(Render, p, Node, type2, name2, extractedObjectHasExtendedProperties.ExtendedProperties);
			return GetDescriptionContent(descriptionObject);
		}

		/// <summary>
		/// Returns the content of a description. This is EditableDescription() if the extract is for a preview.
		/// 
		/// This method makes the extract use a db specific preview templates to keep db specific logic out of the templates.
		/// </summary>
		private Content GetDescriptionContent(Description descObject)
		{
			// Descriptions on the master database are never editable in preview; they render as
			// plain text, like output outside preview.
			if (IsPreview && !DatabaseName.Equals("master"))
			{
				var uri = descObject.Uri;
				// Puts the node's link target next to the editable text so the group can be found
				// again from a link.
				var linkTarget = Content.New(LinkTargetTag(Node));
				return Tag(Tags.Group, linkTarget, EditableDescription(uri, descObject.Text, "Add MS_Description"));
			}
			else
			{
				return Run(descObject.Text);
			}
		}
	}
}
