// Stand-in for the usage-reporting client's IUsageLogger (ZalriLio.Usage.Client): where the
// client writes what it does and what goes wrong.

using System;

namespace ZalriLio.Usage.Client
{
    public interface IUsageLogger
    {
        void Info(string message);

        void Error(string message, Exception exception);
    }
}
