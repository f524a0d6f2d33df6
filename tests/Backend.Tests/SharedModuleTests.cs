/*
 * Tests the Autofac SharedModule as a built container. Every registered service must resolve. File
 * and SQL failures keep their exception type but gain a suffix of local arguments. Argument
 * strings mask secrets and are quoted for a child process, and the process launcher reports exit
 * codes, both output streams and timeouts. Usage reporting logs the licence state and product and
 * feature events once per shared session. Each test builds its own container with BuildContainer,
 * where the test's ListLog is registered as ILog after the module and an optional callback can
 * replace more registrations. Some tests start printf, sh and sleep, so these commands must be on
 * the path.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Xunit;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Licensing;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.Modules;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.Process;
using ZalriLio.DLMAutomation.Shared.Security;
using ZalriLio.DLMAutomation.Shared.Session;
using ZalriLio.SQLAutomationLicense.Client;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Usage.Client;

namespace Backend.Tests
{
    public class SharedModuleTests
    {
        /// <summary>
        /// Collects every text written through ILog by the components under test.
        /// </summary>
        private readonly ListLog _log = new ListLog();

        /// <summary>
        /// SharedModule as the PowerShell module registers it, with the log that it takes from there.
        /// </summary>
        private IContainer BuildContainer(Action<ContainerBuilder> overrides = null)
        {
            var builder = new ContainerBuilder();
            // Registrations made after the module replace its defaults for the same service,
            // because Autofac resolves the last registration.
            builder.RegisterModule<SharedModule>();
            builder.RegisterInstance<ILog>(_log);
            overrides?.Invoke(builder);
            return builder.Build();
        }

        [Fact]
        public void Container_ResolvesEveryRegisteredService()
        {
            using (var container = BuildContainer())
            {
                var services = container.ComponentRegistry.Registrations.SelectMany(r => r.Services).ToList();

                // The count check keeps the next assertion from passing on an empty registry.
                Assert.True(services.Count > 20);
                Assert.All(services, service => Assert.NotNull(container.ResolveService(service)));
            }
        }

        [Fact]
        public void FileSystem_KeepsTheIoErrorAndAddsItsPath()
        {
            using (var container = BuildContainer())
            {
                // The file sits in a folder named by a new GUID, so the folder cannot exist and
                // the read fails with DirectoryNotFoundException.
                var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "a.sql");

                var error = Assert.Throws<DirectoryNotFoundException>(() => container.Resolve<IFileSystem>().ReadAllText(missing, Encoding.UTF8));

                // The suffix attached to the exception names the missing path.
                Assert.Contains("path = " + missing, error.GetLocalArgumentsSuffix());
            }
        }

        [Fact]
        public void DbConnectionFactory_KeepsTheSqlExceptionAndAddsServerButNoPassword()
        {
            using (var container = BuildContainer())
            {
                // Port 1 and a two-second connect timeout make the open fail quickly.
                var connectionString = "Data Source=127.0.0.1,1;Initial Catalog=Sales;User ID=sa;Password=pa55;Connect Timeout=2";

                var error = Assert.Throws<SqlException>(() => container.Resolve<IDbConnectionFactory>().OpenConnection(connectionString));

                var suffix = error.GetLocalArgumentsSuffix();
                // The suffix names the server and the database but not the password from the
                // connection string.
                Assert.Contains("server = 127.0.0.1,1, database = Sales", suffix);
                Assert.DoesNotContain("pa55", suffix);
            }
        }

        [Fact]
        public void GuardedStringBuilder_MasksTheSecretAndQuotesArgumentsForTheProcess()
        {
            // A null argument adds nothing. An argument with a space is wrapped in quotes, and its
            // trailing backslash is doubled so the closing quote is not escaped. The masked
            // argument shows as eight asterisks in ToString.
            var arguments = new GuardedStringBuilder()
                .AppendUnmaskedArgument("%s\\n")
                .AppendUnmaskedArgument(null)
                .AppendUnmaskedArgument("/scripts:/tmp/DLM Automation/a\\")
                .AppendMaskedArgument("/password:{0}", "pa\"55")
                .ToGuardedString();

            Assert.Equal("%s\\n \"/scripts:/tmp/DLM Automation/a\\\\\" /password:********", arguments.ToString());
            // UnmaskedValue holds the real secret, with its inner quote escaped by a backslash.
            Assert.Contains("pa\\\"55", arguments.UnmaskedValue);
            using (var container = BuildContainer())
            {
                // printf reuses the format %s\n for each remaining argument, so each arrives on
                // its own line exactly as the process received it: unquoted and with the real
                // password.
                var messages = container.Resolve<IProcessHelper>().ExecuteProcess(new ProcessStartArguments("printf", arguments)).ToList();

                Assert.Equal(new[] { "/scripts:/tmp/DLM Automation/a\\", "/password:pa\"55" }, messages.Select(m => m.Text));
            }
        }

        [Fact]
        public async Task ProcessLauncher_GivesExitCodeAndBothOutputsAndStopsAtTimeout()
        {
            using (var container = BuildContainer())
            {
                var launcher = container.Resolve<IProcessLauncher>();
                var lines = new List<string>();
                StreamWriter input;
                // sh -c reads one line from input, echoes it with out to standard output, writes
                // err to standard error and exits with 3.
                var script = new GuardedStringBuilder().AppendUnmaskedArgument("-c").AppendUnmaskedArgument("read x; echo out $x; echo err >&2; exit 3").ToGuardedString();

                // Error lines are prefixed with !, so both streams can share one list and still be
                // told apart.
                var run = launcher.SpawnRedirectedProcess(new ProcessStartArguments("sh", script), out input, l => lines.Add(l), l => lines.Add("!" + l));
                input.WriteLine("in");
                // Closing input lets read finish. The two streams arrive in no fixed order, so the
                // lines are sorted before comparing.
                input.Close();

                Assert.Equal(3, await run);
                Assert.Equal(new[] { "!err", "out in" }, lines.OrderBy(l => l));
                var sleep = new GuardedStringBuilder().AppendUnmaskedArgument("5").ToGuardedString();
                // A 200 ms timeout on a five-second sleep must make the task fail with
                // TimeoutException.
                var slow = launcher.SpawnRedirectedProcess(new ProcessStartArguments("sleep", sleep), out input, l => { }, l => { }, TimeSpan.FromMilliseconds(200));
                await Assert.ThrowsAsync<TimeoutException>(() => slow);
            }
        }

        /// <summary>
        /// Each state has its reported name: the trial state is reported as TimedLicenceOrTrial,
        /// and the undefined value 99 falls back to Unlicensed.
        /// </summary>
        [Theory]
        [InlineData(LicenseState.Active, "Active")]
        [InlineData(LicenseState.Expired, "Expired")]
        [InlineData(LicenseState.Invalid, "Invalid")]
        [InlineData(LicenseState.TimedLicenseOrTrial, "TimedLicenceOrTrial")]
        [InlineData(LicenseState.Unlicensed, "Unlicensed")]
        [InlineData((LicenseState)99, "Unlicensed")]
        public void UsageSession_ReportsTheLicenceStateOnceForItsSharedSession(LicenseState state, string reported)
        {
            // One store is shared by both reporters, so they should find the same session in it.
            var store = new SessionStore();
            using (var container = BuildContainer(builder =>
            {
                builder.RegisterInstance<IAutomationLicensingClientFacade>(new FixedLicence(state));
                builder.RegisterInstance<ISessionStore>(store);
            }))
            {
                container.Resolve<IProductUsageReporter>().ReportProductUsage(ProductUsageType.TestDatabase);
                container.Resolve<IFeatureUsageReporter>().ReportFeatureUsage("sync.started", null);
                // The session's sender thread has handed every event on once the session ends.
                Assert.True(store.TryGetValue<ZalriLio.Usage.Client.IDisposableUsageSession>("StaticUsageSession", out var session));
                session.Dispose();

                // A single Session started line shows that both reporters used one session. For
                // the serial number, the check only confirms that one was given.
                Assert.Single(_log.Messages, m => m.Contains("Session started"));
                Assert.Contains($"Usage reporting: Licence state: {reported}, serial number given", _log.Messages);
                // TestDatabase product usage is logged under the event name
                // database.tests.executed.
                Assert.Contains("Usage reporting: Product usage: database.tests.executed", _log.Messages);
                Assert.Contains("Usage reporting: Feature usage: sync.started", _log.Messages);
            }
        }

        [Fact]
        public void FeatureUsageReporter_RejectsBadlyFormedEventNames()
        {
            using (var container = BuildContainer(builder => builder.RegisterInstance<ISessionStore>(new SessionStore())))
            {
                var reporter = container.Resolve<IFeatureUsageReporter>();

                // A name with a space, or one that starts with a dot, is rejected before anything
                // is logged.
                Assert.Throws<ArgumentException>(() => reporter.ReportFeatureUsage("Sync Started", null));
                Assert.Throws<ArgumentException>(() => reporter.ReportFeatureUsage(".sync", null));
                Assert.DoesNotContain(_log.Messages, m => m.Contains("Feature usage"));
            }
        }

        /// <summary>
        /// Licensing stub that returns the state given to it, together with a fixed serial.
        /// </summary>
        private sealed class FixedLicence : IAutomationLicensingClientFacade
        {
            private readonly LicenseState _state;

            public FixedLicence(LicenseState state)
            {
                _state = state;
            }

            public LicenseStateInformation GetLicenceStateInformation()
            {
                return new LicenseStateInformation(_state, "XX-1");
            }
        }

        /// <summary>
        /// Records Debug, Verbose, Info and Warning texts in the order received; Progress calls are
        /// ignored.
        /// </summary>
        private sealed class ListLog : ILog
        {
            public readonly List<string> Messages = new List<string>();

            public void Debug(string text) => Messages.Add(text);

            public void Verbose(string text) => Messages.Add(text);

            public void Info(string text) => Messages.Add(text);

            public void Warning(string text) => Messages.Add(text);

            public void Progress(string activity, string status, int percentComplete)
            {
            }
        }
    }
}
