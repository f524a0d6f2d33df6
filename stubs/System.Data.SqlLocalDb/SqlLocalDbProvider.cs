// Stands in for System.Data.SqlLocalDb's SqlLocalDbProvider (a LocalDB library not served here):
// creates, starts and reads LocalDB instances through the SqlLocalDB command-line utility.
using System.Diagnostics;
using System.Linq;

namespace System.Data.SqlLocalDb
{
    public class SqlLocalDbProvider : ISqlLocalDbProvider
    {
        public ISqlLocalDbInstance GetOrCreateInstance(string instanceName)
        {
            var info = Run("info", instanceName);
            if (info.ExitCode != 0)
            {
                Run("create", instanceName).ThrowOnFailure();
            }
            return new Instance(instanceName);
        }

        /// <summary>
        /// Each call starts the SqlLocalDB utility as a separate process and reads its output,
        /// whereas the real library calls LocalDB's native API in-process; when the utility cannot
        /// be started, the Win32Exception is rethrown as a SqlLocalDbException carrying only its
        /// message.
        /// </summary>
        private static (int ExitCode, string Output) Run(params string[] arguments)
        {
            var startInfo = new ProcessStartInfo("SqlLocalDB") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }
            try
            {
                using (var process = Process.Start(startInfo))
                {
                    var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    return (process.ExitCode, output);
                }
            }
            catch (ComponentModel.Win32Exception exception)
            {
                throw new SqlLocalDbException(exception.Message);
            }
        }

        private sealed class Instance : ISqlLocalDbInstance
        {
            private readonly string _name;

            public Instance(string name)
            {
                _name = name;
            }

            public string NamedPipe
            {
                get
                {
                    var output = Run("info", _name).ThrowOnFailure();
                    var line = output.Split('\n').FirstOrDefault(l => l.Contains("pipe name:"));
                    return line?.Substring(line.IndexOf("pipe name:", StringComparison.Ordinal) + 10).Trim() ?? string.Empty;
                }
            }

            public void Start()
            {
                Run("start", _name).ThrowOnFailure();
            }
        }
    }

    internal static class SqlLocalDbRunExtensions
    {
        public static string ThrowOnFailure(this (int ExitCode, string Output) result)
        {
            if (result.ExitCode != 0)
            {
                throw new SqlLocalDbException(result.Output.Trim());
            }
            return result.Output;
        }
    }
}
