/*
 * Describes a named sub-object of a database object node. The displayed name is the child name
 * rather than the node's name, and the URI is "description/" resolved against the sub-object's URI
 * instead of the node's URI.
 */
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLCompare.Engine;
using System;

namespace ZalriLio.SQLDoc.Engine.Descriptions
{
    internal class ChildDescription : Description
    {
        readonly string m_ChildName;
        readonly SQLDocObjectType m_ChildType;

        public ChildDescription(RenderContext render, ExtendedPropertyInfo info, DatabaseObjectNode node, 
            SQLDocObjectType childType, string childName, ExtendedProperties props) : base(render, info, node, props)

        {
            m_ChildType = childType;
            m_ChildName = childName;
        }

        public override Uri Uri
        {
            get { return new Uri(m_Render.UriHelper.UriForSubObject(m_Node, m_ChildType, m_ChildName), "description/"); }
        }

        public override string GetName()
        {
            return m_ChildName;
        }
    }
}
