/*
 * Supplies the targets path that the project properties builder adds on Build.
 */
namespace ZalriLio.DLMAutomation.ReadyRoll
{
    public interface IReadyRollLocator
    {
        string LocateReadyRollTargets();
    }
}
