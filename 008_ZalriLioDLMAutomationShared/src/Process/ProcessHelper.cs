using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace ZalriLio.DLMAutomation.Shared.Process
{
    internal sealed class ProcessHelper : IProcessHelper
    {
        private readonly IProcessLauncher _processLauncher;

        public ProcessHelper(IProcessLauncher processLauncher)
        {
            Guard.ArgumentNotNull(processLauncher, nameof(processLauncher));

            _processLauncher = processLauncher;
        }

        /// <summary>
        /// The process starts when the sequence is first read, gets no input, and its lines come
        /// as it writes them. A failure of the run is thrown after its last line.
        /// </summary>
        public IEnumerable<ProcessMessage> ExecuteProcess(ProcessStartArguments processStartArguments)
        {
            Guard.ArgumentNotNull(processStartArguments, nameof(processStartArguments));

            return Execute(processStartArguments);
        }

        private IEnumerable<ProcessMessage> Execute(ProcessStartArguments processStartArguments)
        {
            using (var messages = new BlockingCollection<ProcessMessage>())
            {
                StreamWriter standardInput;
                var run = _processLauncher.SpawnRedirectedProcess(processStartArguments, out standardInput,
                    line => messages.Add(new ProcessMessage(line, false)),
                    line => messages.Add(new ProcessMessage(line, true)));
                standardInput.Close();
                run.ContinueWith(task => messages.CompleteAdding());

                foreach (var message in messages.GetConsumingEnumerable())
                {
                    yield return message;
                }
                run.GetAwaiter().GetResult();
            }
        }
    }
}
