// Stand-in for the usage-reporting client's DefaultUsageLogger (ZalriLio.Usage.Client): an
// IUsageLogger that hands each message to the caller's delegates.

using System;

namespace ZalriLio.Usage.Client
{
    public sealed class DefaultUsageLogger : IUsageLogger
    {
        private readonly Action<string> _info;
        private readonly Action<string, Exception> _error;

        public DefaultUsageLogger(Action<string> info, Action<string, Exception> error)
        {
            _info = info ?? throw new ArgumentNullException(nameof(info));
            _error = error ?? throw new ArgumentNullException(nameof(error));
        }

        public void Info(string message)
        {
            _info(message);
        }

        public void Error(string message, Exception exception)
        {
            _error(message, exception);
        }
    }
}
