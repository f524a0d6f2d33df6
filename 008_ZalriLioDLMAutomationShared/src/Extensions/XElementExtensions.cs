/*
 * Moves an element and all its descendants into one namespace by renaming each element and setting
 * its xmlns attribute. Local names stay the same.
 */
using System.Xml.Linq;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    public static class XElementExtensions
    {
        public static void SetDefaultNamespaceRecursively(this XElement target, XNamespace newNamespace)
        {
            foreach (var xElement in target.DescendantsAndSelf())
            {
                xElement.SetAttributeValue("xmlns", newNamespace);
                xElement.Name = newNamespace + xElement.Name.LocalName;
            }
        }
    }
}
