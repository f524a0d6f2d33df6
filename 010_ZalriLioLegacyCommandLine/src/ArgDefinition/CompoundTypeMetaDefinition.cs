/*
 * Collects the subType children of a compound argument's compoundDefinition element, in document
 * order, as SubTypeMetaDefinition objects that callers reach by index. Only direct children that
 * are elements named exactly subType are taken; text, comments and other elements are skipped.
 * Construction throws CommandLineMetaDefinitionException when the element has no children or
 * yields fewer than two subtypes.
 */
using System.Collections.Generic;
using System.Xml;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
    internal sealed class CompoundTypeMetaDefinition : AbstractMetaDefinition
    {
        private const string ELEMENT_SUBTYPE = "subType";

        private readonly IList<SubTypeMetaDefinition> m_SubTypes;

        internal CompoundTypeMetaDefinition(XmlElement compoundMetaDef) : base(compoundMetaDef)
        {
            m_SubTypes = new List<SubTypeMetaDefinition>();
            // An element with no child nodes at all gets ERR_NOCHILDNODES. One holding only
            // whitespace or other elements passes this check and fails the count below.
            if (!compoundMetaDef.HasChildNodes)
            {
                throw new CommandLineMetaDefinitionException(ArgDefinitionStrings.ERR_NOCHILDNODES);
            }

            // Gather subtypes.
            foreach (XmlNode child in (compoundMetaDef.ChildNodes))
            {
                var subTypeElement = child as XmlElement;
                if (subTypeElement != null && ELEMENT_SUBTYPE.Equals(child.Name))
                {
                    m_SubTypes.Add(new SubTypeMetaDefinition(subTypeElement));
                }
            }

            // A single subType is rejected as well as none.
            if (m_SubTypes.Count < 2)
            {
                throw new CommandLineMetaDefinitionException(ArgDefinitionStrings.ERR_NOSUBTYPES);
            }
        }

        /// <summary>
        /// Gets the number of subtypes represented by the receiver.
        /// </summary>
        public int Count
        {
            get { return m_SubTypes.Count; }
        }

        /// <summary>
        /// Gets the subtype at the specified index.
        /// </summary>
        public SubTypeMetaDefinition this[int index]
        {
            // An index outside 0..Count-1 makes the list throw ArgumentOutOfRangeException.
            get { return m_SubTypes[index]; }
        }
    }
}
