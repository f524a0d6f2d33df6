/*
 * Describes an index that also backs a constraint, tracking two property locations. The current
 * one is handled by the base class; the deprecated one is refreshed from the same properties. Text
 * prefers the current value and falls back to the deprecated value when the current one is null or
 * empty.
 */
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.SQLDoc.Engine.Descriptions
{
    internal class DescriptionForIndexWhichIsAConstraint : ChildDescription
    {
        private readonly ExtendedPropertyInfo m_Deprecated;

        public DescriptionForIndexWhichIsAConstraint(RenderContext render, ExtendedPropertyInfo deprecated,
            ExtendedPropertyInfo current, DatabaseObjectNode node, SQLDocObjectType type, string name, ExtendedProperties props) : base(render, current, node, type, name, props)
        {
            m_Deprecated = deprecated;
            if (props != null)
            {
                UpdateExtendedPropertyInfo(props, m_Deprecated);
            }
        }

        public override string Text
        {
            get
            {
                var text = base.Text;
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }

                return m_Deprecated.Info;
            }
        }

    }
}
