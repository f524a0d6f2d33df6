/*
 * Builds and holds an ExtendedPropertyInfo from object types and names. It converts the level-0,
 * level-1 and level-2 types to strings, substituting an empty string wherever the type helper
 * returns null.
 */
using System;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.Descriptions
{
    class ExtendedPropertyValue
    {
        ExtendedPropertyInfo m_Info;

        public ExtendedPropertyValue(string serverName, string database, SQLDocObjectType type01,
            string name0, string name1, SQLDocObjectType type2, string name2, string info)
        {
            var type0 = SQLDocObjectTypeHelper.GetExtendedPropertyType0(type01) ?? String.Empty;
            var type1 = SQLDocObjectTypeHelper.GetExtendedPropertyType1(type01) ?? String.Empty;
            var type2String = SQLDocObjectTypeHelper.GetExtendedPropertyType2(type2) ?? String.Empty; 

            m_Info = new ExtendedPropertyInfo(serverName, database, type0, name0, type1, name1, type2String, name2, info);
        }
    }
}
