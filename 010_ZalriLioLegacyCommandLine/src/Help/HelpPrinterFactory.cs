/*
 * Picks the help output format, returning an HTML printer when html is true and a plain-text
 * printer otherwise, both as IHelpPrinter.
 */
namespace ZalriLio.Legacy.CommandLine.Help
{
    internal static class HelpPrinterFactory
    {
        public static IHelpPrinter CreateHelpPrinter(bool html)
        {
            if (html)
            {
                return new HtmlHelpPrinter();
            }
            else
            {
                return new PlainTextHelpPrinter();
            }
        }
    }
}
