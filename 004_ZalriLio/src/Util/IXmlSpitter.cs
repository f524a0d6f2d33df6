using System.Xml;

namespace ZalriLio.Util
{
    /// <summary>
    /// Provides basic for writing an object to XML.
    /// </summary>
    public interface IXmlSpitter
    {
        /// <summary>
        /// Writes the XML representation of the object to the provided writer.
        /// </summary>
        /// <param name="writer"></param>
        void ToXml(XmlWriter writer);

        /// <summary>
        /// Returns an XML representation of the object as a string.
        /// </summary>
        /// <returns></returns>
        string ToXml();
    }
}
