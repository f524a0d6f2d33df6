using System;
using System.Xml;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// The object that represents a file group in the database.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class DVFileGroup : IComparable, IXmlSpitter
    {
        internal DVFileGroup(string name, bool caseSensitive)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            Name = name;
            m_CaseSensitive = caseSensitive;

            SetHashCode();
        }

        /// <summary>
        /// The elements must appear in this order: the name, then the case flag; any other order
        /// makes the read fail.
        /// </summary>
        internal DVFileGroup(XmlReader reader)
        {
            reader.ReadStartElement(ELEMENT_DVFILEGROUP);
            Name = reader.ReadElementString(ELEMENT_NAME);
            // The flag must be text that bool.Parse accepts, as ToString writes it, otherwise
            // reading throws.
            m_CaseSensitive = bool.Parse(reader.ReadElementString(ELEMENT_CASESENSITIVE));
            reader.ReadEndElement();

            SetHashCode();
        }

        #region Public interface

        /// <summary>
        /// The name of the file group.
        /// </summary>
        public string Name
        {
            get;
        }

        /// <summary>
        /// Compares this and another <see cref="DVFileGroup"/> by name.
        /// </summary>
        /// <param name="obj">The other <see cref="DVFileGroup"/> to compare.</param>
        /// <returns>Zero if the two <see cref="DVFileGroup"/>s are equal, a negative value if this
        /// is less than the other <see cref="DVFileGroup"/>, ow a positive value.</returns>
        public int CompareTo(object obj)
        {
            DVFileGroup fg = obj as DVFileGroup;
            // The comparison is culture-sensitive and case-aware whatever the case setting, so
            // objects that are Equal can still compare non-zero; passing a non-DVFileGroup throws.
            return Name.CompareTo(fg.Name);
        }
        #endregion

        #region IXmlSpitter implementation
        void IXmlSpitter.ToXml(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_DVFILEGROUP);
            writer.WriteElementString(ELEMENT_NAME, Name);
            writer.WriteElementString(ELEMENT_CASESENSITIVE, m_CaseSensitive.ToString());
            writer.WriteEndElement();
        }

        string IXmlSpitter.ToXml()
        {
            return XmlSpitterHelper.ToXml(this);
        }
        #endregion

        #region Public method overrides
        /// <summary>
        /// Yields a string represenation of the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Yields the result of an equality test on this instance versus
        /// another object.
        /// </summary>
        /// <param name="obj">The other object to test for equality.</param>
        /// <returns><c>true</c> if the given object is equal to this instance,
        /// otherwise <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            DVFileGroup fg = obj as DVFileGroup;
            if (fg == null)
            {
                return false;
            }

            // Each side uses its own flag, so two groups with different flags may not compare
            // equal both ways round.
            if (m_CaseSensitive)
            {
                return Name == fg.Name;
            }
            // ToLower uses the current culture, so the result can change with culture; SetHashCode
            // must use the same lowering to stay in step with Equals.
            return Name.ToLower() == fg.Name.ToLower();
        }

        /// <summary>
        /// Yields a cached hashcode for the instance.
        /// </summary>
        /// <returns>The hashcode for the instance.</returns>
        public override int GetHashCode()
        {
            return m_HashCode;
        }
        #endregion

        private void SetHashCode()
        {
            // Computed once when the group is created; Name never changes afterwards, so the
            // cached value stays valid.
            m_HashCode = m_CaseSensitive ? Name.GetHashCode() : Name.ToLower().GetHashCode();
        }

        private const string ELEMENT_DVFILEGROUP = "DVFileGroup";
        private const string ELEMENT_NAME = "Name";
        private const string ELEMENT_CASESENSITIVE = "CaseSensitive";

        private readonly bool m_CaseSensitive;
        private int m_HashCode;
    }
}
