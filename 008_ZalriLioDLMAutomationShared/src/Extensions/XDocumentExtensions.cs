/*
 * Serializes an XDocument including its XML declaration, which XDocument.ToString leaves out.
 */
using System;
using System.Xml.Linq;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    public static class XDocumentExtensions
    {
        public static string ToStringWithDeclaration(this XDocument document, SaveOptions saveOptions)
        {
            var xml = document.ToString(saveOptions);

            if (document.Declaration != null)
            {
                // With DisableFormatting the declaration is joined directly to the root. Otherwise
                // a newline separates them.
                return ((saveOptions & SaveOptions.DisableFormatting) == SaveOptions.DisableFormatting)
                    ? document.Declaration + xml
                    : document.Declaration + Environment.NewLine + xml;
            }

            return xml;
        }
    }
}
