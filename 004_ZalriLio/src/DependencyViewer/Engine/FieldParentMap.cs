/*
 * Maps each field to the database object that owns it: a view or table, a function's return
 * columns, or a user-defined type standing in for its view or table. Looking up an unmapped field
 * gives null.
 */
using System.Collections;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class FieldParentMap
    {
        private readonly IDictionary m_FieldsToParents;

        internal FieldParentMap()
        {
            m_FieldsToParents = new Hashtable();
        }

        internal IDatabaseObject this[Field field] => m_FieldsToParents[field] as IDatabaseObject;

        internal int Count => m_FieldsToParents.Count;

        internal ICollection Fields => m_FieldsToParents.Keys;

        internal void AddFields(UserDefinedType udt, ViewTableSuperClass parent)
        {
            foreach (Field field in parent.Fields)
            {
                // The field is mapped to udt rather than parent, and a field already in the map
                // makes Hashtable.Add throw.
                m_FieldsToParents.Add(field, udt);
            }
        }

        internal void AddFields(ViewTableSuperClass parent)
        {
            foreach (Field field in parent.Fields)
            {
                m_FieldsToParents.Add(field, parent);
            }
        }

        internal void AddFields(Function parent)
        {
            var fields = parent.ReturnFields;
            // A function with no return fields adds nothing.
            if (fields == null) return;
            foreach (Field field in fields)
            {
                m_FieldsToParents.Add(field, parent);
            }
        }
    }
}
