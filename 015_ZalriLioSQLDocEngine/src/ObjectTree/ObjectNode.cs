using System.Collections.Generic;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.ContentRender;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ContentRender.Transform;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.Shared.SQL;

namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	/// <summary>
	/// DatabaseObjectNode of a single database object e.g. View, Stored procedure etc
	/// </summary>
	internal class ObjectNode : DatabaseObjectNode
	{
		/// <summary>
		/// Constructors
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="sqlCompareObject"></param>
		public ObjectNode(DatabaseObject obj, object sqlCompareObject)
			: this(obj)
		{
			// Stores the compare object directly, bypassing ObjectWrapper, so ObjectWrapper stays
			// null.
			m_SqlCompareObject = sqlCompareObject;
		}

		/// <summary>
		/// Constructors
		/// </summary>
		/// <param name="obj"></param>
		public ObjectNode(DatabaseObject obj)
			: this(obj, NodeTypes.DatabaseObject)
		{
		}

		/// <summary>
		/// Constructors
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="nodeType"></param>
		internal ObjectNode(DatabaseObject obj, NodeTypes nodeType)
		{
			// Throws when obj is null; name and type always come from the wrapped object.
			m_ObjectType = obj.ObjectType;
			Name = obj.DisplayName;
			DatabaseObject = obj;
			NodeType = nodeType;
			IsVisible = true;
			// Starts with an empty child list so leaf nodes are never pruned for a null list.
			m_Nodes = new List<DatabaseObjectNode>();
		}

		/// <summary>
		/// CompareTo-implementation, sorting ObjectNodes by name
		/// </summary>
		/// <param name="other">Another ObjectNode</param>
		/// <returns></returns>
		public override int CompareTo(DatabaseObjectNode other)
		{
			// Object nodes sort with the render ordering rather than plain name comparison.
			return RenderMasterWrapper.SortByName(this, other);
		}
	}
}
