/*
 * Builds a tree node for one object type, labelled with that type's plural text, starting with an
 * empty list of related object types.
 */
namespace ZalriLio.SQLDoc.Engine.ObjectTree
{
	#region Using directives

	using System.Collections.Generic;



    #endregion

	internal class TypedListNode : DatabaseObjectNode
	{
        /// <summary>
        /// Defaults the node to visible.
        /// </summary>
        public TypedListNode(SQLDocObjectType type)
            : this(type, true)
        {
        }

		public TypedListNode(SQLDocObjectType type, bool isVisible)
            : base(SQLDocObjectTypeHelper.GetTextPlural(type), NodeTypes.ObjectType, isVisible)
		{
			m_ObjectType = type;
			m_RelatedObjectTypes = new System.Collections.Generic.List<SQLDocObjectType>();
		}
    }
}
