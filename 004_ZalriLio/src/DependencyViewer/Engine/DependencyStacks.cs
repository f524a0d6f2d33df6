/*
 * Keeps an ordered list of dependency names for each sysobjects ID and writes it to XML and reads
 * it back. One constructor builds the lists from stacks of name-part arrays, joining each array
 * into a dotted name and dropping repeats within a stack. The other constructor reads the layout
 * that ToXml writes: a DependencyStacks element holding Stack elements, each of which has a
 * SysObjectsID element followed by Dependency elements. Keys and the indexer expose the stored
 * lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class DependencyStacks : IXmlSpitter
    {
        /// <summary>
        /// The reader and the writer share these names, so renaming one changes both the output and
        /// what can be read back.
        /// </summary>
        private const string ELEMENT_DEPENDENCYSTACKS = "DependencyStacks";
        private const string ELEMENT_STACK = "Stack";
        private const string ELEMENT_SYSOBJECTSID = "SysObjectsID";
        private const string ELEMENT_DEPENDENCY = "Dependency";

        /// <summary>
        /// Held as a non-generic IDictionary, so the indexer returns null for a missing ID instead
        /// of throwing.
        /// </summary>
        private readonly IDictionary m_Stacks = new Dictionary<int, IList<string>>();

        /// <summary>
        /// A null dictionary gives an empty instance, and a null stack is skipped. A stack whose
        /// arrays produce no names gets no entry.
        /// </summary>
        internal DependencyStacks(IDictionary<int, Stack<string[]>> stacks)
        {
            if (stacks != null)
            {
                foreach (int key in stacks.Keys)
                {
                    Stack<string[]> nameStack = stacks[key];
                    if (nameStack != null)
                    {
                        IList<string> listOfNames = new List<string>();
                        // Used as a set. Enumerating a Stack goes from top to bottom, so the first
                        // occurrence of each name in that order is the one kept.
                        var candidateNamesCachingSet = new Dictionary<string, bool>();
                        foreach (string[] stackEntry in nameStack)
                        {
                            string newCandidateName = ComposeNameFromItsParts(stackEntry);
                            if (!candidateNamesCachingSet.ContainsKey(newCandidateName))
                            {
                                candidateNamesCachingSet.Add(newCandidateName, true);
                                listOfNames.Add(newCandidateName);
                            }
                        }
                        if (listOfNames.Count > 0)
                        {
                            m_Stacks.Add(key, listOfNames);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The reader must sit on the DependencyStacks start element. For an empty element,
        /// ReadStartElement consumes it and nothing else is read.
        /// </summary>
        internal DependencyStacks(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement(ELEMENT_DEPENDENCYSTACKS);
            if (!isEmpty)
            {
                bool shouldBreak = false;
                while (!shouldBreak)
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                // SysObjectsID must come first in each Stack. int.Parse throws on
                                // text that is not an integer.
                                reader.ReadStartElement(ELEMENT_STACK);
                                IList list = new List<string>();
                                int sysObjId = int.Parse(reader.ReadElementString(ELEMENT_SYSOBJECTSID));
                                bool innerLoopShouldBreak = false;
                                while (!innerLoopShouldBreak)
                                {
                                    switch (reader.NodeType)
                                    {
                                        case XmlNodeType.Element:
                                            {
                                                list.Add(reader.ReadElementString(ELEMENT_DEPENDENCY));
                                                break;
                                            }
                                        case XmlNodeType.EndElement:
                                            {
                                                innerLoopShouldBreak = true;
                                                break;
                                            }
                                    }
                                }
                                // Dictionary.Add throws ArgumentException if two Stack elements
                                // carry the same SysObjectsID.
                                m_Stacks.Add(sysObjId, list);
                                // Consumes the closing Stack tag that stopped the inner loop.
                                reader.ReadEndElement();
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                shouldBreak = true;
                                break;
                            }
                    }
                }
                // Consumes the closing DependencyStacks tag that stopped the outer loop.
                reader.ReadEndElement();
            }
        }

        public ICollection Keys => m_Stacks.Keys;

        /// <summary>
        /// Returns null for an ID that has no list.
        /// </summary>
        public IList this[int sysObjectsId] => m_Stacks[sysObjectsId] as IList;

    	/// <summary>
    	/// Writes elements in the layout the XmlReader constructor expects, in the dictionary's key
    	/// enumeration order.
    	/// </summary>
    	public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_DEPENDENCYSTACKS);
            foreach (int sysObjId in Keys)
            {
                writer.WriteStartElement(ELEMENT_STACK);
                writer.WriteElementString(ELEMENT_SYSOBJECTSID, sysObjId.ToString());
                IList list = this[sysObjId];
                if (list != null)
                {
                    foreach (string dependencyName in list)
                    {
                        writer.WriteElementString(ELEMENT_DEPENDENCY, dependencyName);
                    }
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public string ToXml()
        {
            return XmlSpitterHelper.ToXml(this);
        }

        /// <summary>
        /// Joins the parts from last to first with dots and wraps any part that contains a dot in
        /// square brackets. {"Orders", "dbo", null} gives "dbo.Orders". The dot is added before the
        /// null check, so {"T", null, "S"} gives "S..T".
        /// </summary>
        private static string ComposeNameFromItsParts(string[] parsed)
        {
		    var sb = new StringBuilder();
            bool firstAddDone = false;
            for (int i = parsed.Length - 1; i >= 0; i--)
            {
                string s = parsed[i];
                if (firstAddDone)
                {
                    sb.Append('.');
                }
                if (s != null)
                {
                    if (s.Contains("."))
                    {
                        s = "[" + s + "]";
                    }
                    sb.Append(s);
                    firstAddDone = true;
                }
            }
            return sb.ToString();
        }
    }
}
