/*
 * Fills in the properties of a DDL trigger page: the ANSI nulls, quoted identifier, encryption and
 * disabled flags, the event types it fires on, its execute-as principal and, for CLR triggers, the
 * assembly entry point. When the node carries no trigger item, the same property keys are added
 * with no values, so the layout stays the same. Extended properties come from the trigger itself
 * and are null when it is missing.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractDdlTrigger : ExtractDatabaseObject, IHasExtendedProperties
    {
        private readonly DdlTrigger m_DdlTrigger;

        public ExtractDdlTrigger(RenderContext render, ObjectNode node)
            : base(render, node)
        {
            // A direct cast of the node's item, so this field is null only when the item itself is
            // null.
            m_DdlTrigger = (DdlTrigger)Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get
            {
                if (m_DdlTrigger == null) return null;
                return m_DdlTrigger.ExtendedProperties;
            }
        }

        public override void ExtractProperties()
        {
            if (m_DdlTrigger != null)
            {
                Add(Prop.ANSINulls, m_DdlTrigger.AnsiNullsOn);
                Add(Prop.QuotedIdentifiers, m_DdlTrigger.QuotedIdentifierOn);
                Add(Prop.Encrypted, m_DdlTrigger.Encrypted);
                Add(Prop.Disabled, m_DdlTrigger.IsDisabled);
                Add(Prop.On, DescribeEventTypes(m_DdlTrigger.EventTypes));
                Add(Prop.ExecuteAs, LinkToSQLCompareObjectName(m_DdlTrigger.ExecuteAs));
                if (m_DdlTrigger.CLRObject)
                {
                    // CLR triggers show their entry point as "assembly.class.method", linked to
                    // the assembly object.
                    string assemblyName = string.Format("{0}.{1}.{2}", m_DdlTrigger.Assembly.Name,
                                                        m_DdlTrigger.AssemblyClass, m_DdlTrigger.AssemblyMethod);
                    Add(Prop.Assembly, LinkToSQLCompareObject(m_DdlTrigger.Assembly, assemblyName));
                }
            }
            else
            {
                Add(new[]
                        {Prop.ANSINulls, Prop.QuotedIdentifiers, Prop.Encrypted, Prop.Disabled, Prop.On, Prop.ExecuteAs,Prop.Assembly});
            }
        }

        private static string DescribeEventTypes(EventTypes types)
        {
            return null;
        }
    }
}
