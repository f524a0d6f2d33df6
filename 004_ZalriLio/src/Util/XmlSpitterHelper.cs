/*
 * Renders an IXmlSpitter as an indented XML string.
 */
using System.IO;
using System.Xml;

namespace ZalriLio.Util
{
    internal static class XmlSpitterHelper
    {
        public static string ToXml(IXmlSpitter spitter)
        {
            using (var sw = new StringWriter())
            {
                XmlTextWriter xtw = null;
                try
                {
                    xtw = new XmlTextWriter(sw);
                    xtw.Formatting = Formatting.Indented;
                    spitter.ToXml(xtw);
                    // Both writers are flushed before reading the text so that no buffered output
                    // is lost.
                    xtw.Flush();
                    sw.Flush();
                    return sw.ToString();
                }
                finally
                {
                    // The writer is closed even when ToXml throws.
                    if (xtw != null)
                    {
                        xtw.Close();
                    }
                }
            }
        }
    }
}
