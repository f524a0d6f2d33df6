/*
 * Checks the file output of the process-wide IPN logger. The logger is initialised with a new file
 * and given a level mask without Debug. A Debug call is then dropped, and an Error call writes its
 * level, the full type name of the logger's owner, the formatted message and the exception's type
 * and text.
 */
using System;
using System.IO;
using Xunit;
using ZalriLio.IPNLogger;
using ZalriLio.Shared.Utils.Logging;

namespace Backend.Tests
{
    // The IPN logger is process-wide and initialises once: its tests stay in this one class.
    public class IpnLoggerTests
    {
        [Fact]
        public void WarnLevel_DropsDebug_KeepsErrorWithException_InTheLogFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            IpnLogger.Initialize(path);
            // The level is a set of flags combined with |. Debug is left out of the set, so the
            // "debug 1" line is filtered out.
            IpnLogManager.Level = LogLevel.Warn | LogLevel.Error | LogLevel.Fatal;
            IpnLogger log = IpnLogManager.GetLogger<IpnLoggerTests>();

            log.Debug("debug {0}", 1);
            log.Error(new InvalidOperationException("boom"), "error {0}", 2);

            string logFileName;
            Assert.True(IpnLogManager.TryGetLogFileName(out logFileName));
            Assert.Equal(path, logFileName);
            string text = File.ReadAllText(path);
            Assert.DoesNotContain("debug 1", text);
            Assert.Contains("[Error] Backend.Tests.IpnLoggerTests: ", text);
            Assert.Contains(":error 2", text);
            Assert.Contains("System.InvalidOperationException: boom", text);
            File.Delete(path);
        }
    }
}
