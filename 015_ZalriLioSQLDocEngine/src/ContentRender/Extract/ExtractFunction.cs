/*
 * Renders a SQL function's page: its SET options, encryption, execute-as principal, null-input and
 * schema-binding flags, and for CLR functions a link to the backing assembly. It also exposes the
 * function's extended properties, parameters and permissions to the shared renderers through the
 * implemented interfaces; extended properties and parameters are null when the node has no
 * function object.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    internal class ExtractFunction
        : ExtractDatabaseObject, IHasExtendedProperties, IHasParameters, IHasPermissions
    {
        private readonly Function m_Function;

        public ExtractFunction(RenderContext render, ObjectNode node)
            : base(render, node)
        {
            m_Function = (Function) Item;
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return m_Function == null ? null : m_Function.ExtendedProperties; }
        }

        public Parameters Parameters
        {
            get { return m_Function == null ? null : m_Function.Parameters; }
        }

        /// <summary>
        /// Parameter descriptions are looked up as children of this object, keyed by the
        /// parameter's name.
        /// </summary>
        public Content GetParameterDescription(Parameter param)
        {
            return GetDescriptionForChild(SQLDocObjectType.Parameter, param.Name);
        }

        public Permissions Permissions
        {
            get { return MaybeGetPermissions(); }
        }

        public override void ExtractProperties()
        {
            if (m_Function != null)
            {
                Add(Prop.ANSINulls, m_Function.AnsiNullsOn);
                Add(Prop.QuotedIdentifiers, m_Function.QuotedIdentifierOn);
                Add(Prop.Encrypted, m_Function.Encrypted);
                // A function with no execute-as principal gets null content instead of an owner
                // link.
                Add(Prop.ExecuteAs,
                    m_Function.ExecuteAs == null ? null : LinkToOwner(m_Function.ExecuteAs.Name));
                Add(Prop.NullOnNullInput, m_Function.NullOnNullInput);
                Add(Prop.SchemaBound, m_Function.SchemaBound);
                if (m_Function.CLRObject)
                {
                    string assemblyText;
                    // Aggregates name only the assembly and class; other CLR functions add the
                    // method, so assembly Utils, class StringFns and method Concat give
                    // Utils.StringFns.Concat.
                    if (this.Type == SQLDocObjectType.Function_Aggregate)
                        assemblyText = string.Format("{0}.{1}",
                                                     m_Function.Assembly.Name,
                                                     m_Function.AssemblyClass);
                    else
                        assemblyText = string.Format("{0}.{1}.{2}",
                                                     m_Function.Assembly.Name,
                                                     m_Function.AssemblyClass,
                                                     m_Function.AssemblyMethod);

                    Add(Prop.Assembly, LinkToSQLCompareObject(m_Function.Assembly, assemblyText));
                }
            }
            else
            {
                // Without a function object the keys are still added, including Assembly.
                Add(Prop.ANSINulls, Prop.QuotedIdentifiers, Prop.Encrypted, Prop.ExecuteAs,
                                  Prop.NullOnNullInput, Prop.SchemaBound, Prop.Assembly);
            }
        }
    }
}
