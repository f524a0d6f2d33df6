/*
 * Keeps a set of file groups keyed by name. The set is built either empty with a chosen case
 * sensitivity or read back from XML, and it is written to XML in the same layout: CaseSensitive,
 * then Count, then that many groups. Methods that add from a name or group ignore null and names
 * already present, so duplicates are dropped silently. Init must run before any group is added,
 * because it creates the table with the right comparer.
 */
using System;
using System.Collections;
using System.Xml;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class FileGroupManager : IEnumerable, IXmlSpitter
    {
        private const string ELEMENT_FILEGROUPMANAGER = "FileGroupManager";
        private const string ELEMENT_CASESENSITIVE = "CaseSensitive";
        private const string ELEMENT_COUNT = "Count";
        private Hashtable m_Groups;

        internal FileGroupManager(bool caseSensitive)
        {
            Init(caseSensitive);
        }

        internal FileGroupManager(XmlReader reader)
        {
            reader.ReadStartElement(ELEMENT_FILEGROUPMANAGER);
            // Init runs before any group is read so the table exists with the case rule stored in
            // the XML.
            Init(Boolean.Parse(reader.ReadElementString(ELEMENT_CASESENSITIVE)));

            // Count decides how many group elements are consumed, and it must match what ToXml
            // wrote. A name that repeats in the XML makes Hashtable.Add throw, because this path
            // does not check for duplicates.
            var count = Int32.Parse(reader.ReadElementString(ELEMENT_COUNT));
            for (var i = 0; i < count; i++)
            {
                var group = new DVFileGroup(reader);
                m_Groups.Add(group.Name, group);
            }

            reader.ReadEndElement();
        }

        internal bool IsCaseSensitive { get; private set; }

        /// <summary>
        /// Gives null for an unknown name.
        /// </summary>
        public DVFileGroup this[string name] => m_Groups[name] as DVFileGroup;

        /// <summary>
        /// The number of filegroups in the manager.
        /// </summary>
        internal int Count => m_Groups.Count;

        /// <summary>
        /// Iterate over all filegroups in the manager.
        /// </summary>
        /// <returns>An IEnumerator suitable for iterating the filegroups</returns>
        public IEnumerator GetEnumerator()
        {
            return m_Groups.Values.GetEnumerator();
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_FILEGROUPMANAGER);
            writer.WriteElementString(ELEMENT_CASESENSITIVE, IsCaseSensitive.ToString());

            // The values are copied and sorted so the written order does not depend on hashing.
            // Sorting relies on the groups being comparable to each other.
            var values = new ArrayList(m_Groups.Values);
            values.Sort();
            // The count comes from the same list that is written, so the constructor reads back
            // exactly that many groups.
            writer.WriteElementString(ELEMENT_COUNT, values.Count.ToString());
            foreach (IXmlSpitter entry in values)
            {
                entry.ToXml(writer);
            }
            writer.WriteEndElement();
        }

        public string ToXml()
        {
            return XmlSpitterHelper.ToXml(this);
        }

        public void AddFileGroup(string name)
        {
            if (name != null && !m_Groups.Contains(name))
            {
                // A new group takes on the manager's case sensitivity.
                m_Groups.Add(name, new DVFileGroup(name, IsCaseSensitive));
            }
        }

        public void AddFileGroups(FileGroups groups)
        {
            if (groups == null) return;
            foreach (string fileGroup in groups)
            {
                AddFileGroup(fileGroup);
            }
        }

        public bool Contains(string name)
        {
            return m_Groups.Contains(name);
        }

        public bool Contains(DVFileGroup group)
        {
            return Contains(group.Name);
        }

        internal void AddFileGroup(DVFileGroup group)
        {
            if (group != null && !m_Groups.Contains(group.Name))
            {
                m_Groups.Add(group.Name, group);
            }
        }

        internal void RemoveFileGroup(string name)
        {
            if (m_Groups.Contains(name))
            {
                m_Groups.Remove(name);
            }
        }

        internal void RemoveFileGroup(DVFileGroup group)
        {
            RemoveFileGroup(group.Name);
        }

        private void Init(bool caseSensitive)
        {
            IsCaseSensitive = caseSensitive;
            // Case-insensitive mode uses the invariant-culture ignore-case comparer, so "PRIMARY"
            // and "Primary" name the same group.
            m_Groups = IsCaseSensitive ? (Hashtable) new Hashtable() : new Hashtable(StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
