/*
 * Contract to load an HTML document from a path and save one back.
 */
using HtmlAgilityPack;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    internal interface IHtmlLoader
    {
        HtmlDocument LoadHtml (string path);

        void SaveHtml (HtmlDocument document, string path);
    }
}
