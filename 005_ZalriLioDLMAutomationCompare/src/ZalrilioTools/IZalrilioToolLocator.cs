/*
 * Contract that returns a location string for each of the four tools.
 */
namespace ZalriLio.DLMAutomation.Compare.ZalrilioTools
{
    internal interface IZalrilioToolLocator
    {
        string LocateCompare ();
        string LocateDataCompare ();
        string LocateDataGenerator ();
        string LocateDoc ();
    }
}
