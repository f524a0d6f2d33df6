/*
 * Holds constants shared by the cmdlets; the only one is a default query batch timeout of 30.
 */
namespace ZalriLio.DLMAutomation.PowerShell
{
    public class CmdletConstants
    {
        public const int DefaultQueryBatchTimeout = 30;
    }    
}
