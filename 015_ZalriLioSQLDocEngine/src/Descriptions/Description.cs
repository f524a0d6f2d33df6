/*
 * Describes a database object node using extended-property text. The constructor refreshes the
 * passed ExtendedPropertyInfo from the supplied properties, so Text reflects any cached edit. The
 * URI is "description/" resolved against the object's URI, and GetPathList names the node's
 * non-folder ancestors.
 */
using System;
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.SQLDoc.Engine.Descriptions
{
    internal class Description : IDescription
    {
        readonly protected DatabaseObjectNode m_Node;
        readonly protected RenderContext m_Render;

        public Description(RenderContext render, ExtendedPropertyInfo info, DatabaseObjectNode node, ExtendedProperties props)
        {
            m_Render = render;
            Info = info;
            m_Node = node;
            
            if (props != null)
            {
                // Overwrites Info.Info in place on the object the caller passed in. It reads the
                // cache entry first and falls back to the loaded properties.
                UpdateExtendedPropertyInfo(props, Info);
            }
        }

        internal ExtendedPropertyInfo Info { get; private set; }

        public virtual string Text
        {
            get { return Info.Info; }
        }

        public virtual string GetName()
        {
            return m_Node.Name;
        }

        public virtual Uri Uri
        {
            get { return new Uri(m_Render.UriHelper.UriForObject(m_Node), "description/"); }
        }
        
        protected static void UpdateExtendedPropertyInfo(ExtendedProperties props, ExtendedPropertyInfo info)
        {

            //update the ExtendedInfo incase its changed since the description was created.
            info.Info = ExtendedPropertyHelper.GetValue(props, info);
        }

        /// <summary>
        /// Ancestors are gathered from the immediate parent upward, skipping folder nodes, then
        /// reversed so the topmost comes first. The node's own name is not included.
        /// </summary>
        protected List<string> GetPathList()
        {
            var pathList = new List<string>(GetReversePath());
            pathList.Reverse();
            return pathList;
        }

        private IEnumerable<string> GetReversePath()
        {
            for (DatabaseObjectNode parent = m_Node.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.NodeType != DatabaseObjectNode.NodeTypes.Folder)
                {
                    yield return parent.Name;
                }
            }
        }
    }
}
