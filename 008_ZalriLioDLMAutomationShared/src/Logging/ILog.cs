/*
 * Logging contract with four text levels, plus a progress report carrying an activity, a status
 * and a percentage.
 */
namespace ZalriLio.DLMAutomation.Shared.Logging
{
    public interface ILog
    {
        void Debug(string text);

        void Verbose(string text);

        void Info(string text);

        void Warning(string text);

        void Progress(string activity, string status, int percentComplete);
    }
}
