/*
 * Parses command lines against the switch specification XML next to the test assembly. The tests
 * check parsed values, error messages, exit codes, help output and rule cloning. The constructor
 * redirects Console.Out to a StringWriter and Dispose restores it, so banners and help text can be
 * asserted. The shared CommandLine and ExitCode state is reset around each test.
 */
using System;
using System.Collections;
using System.IO;
using Xunit;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.Legacy.CommandLine.Rules;

namespace Backend.Tests
{
    // CommandLine, the exit code and the console are process-wide, so these tests share one collection.
    [Collection("Console")]
    public class LegacyCommandLineTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body redirects the console, so this
        /// captures the real writer for Dispose to restore.
        /// </summary>
        private readonly TextWriter m_Console = Console.Out;
        private readonly StringWriter m_Output = new StringWriter();

        public LegacyCommandLineTests()
        {
            // Clears ExitCode's lock before and again after each test, so each test asserts the
            // exit code set by its own parse.
            ExitCode.ResetLock();
            Console.SetOut(m_Output);
        }

        public void Dispose()
        {
            Console.SetOut(m_Console);
            // Clears CommandLine's process-wide state before the next test parses.
            CommandLine.Dispose();
            ExitCode.ResetLock();
        }

        private static Parameters Parse(params string[] args)
        {
            // The spec stream is closed as soon as ParseCommandLine returns, so the parser reads
            // everything it needs during the call.
            using (Stream spec = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "SQLDocCmdLineSpec.xml")))
            {
                return CommandLine.ParseCommandLine(spec, args, true);
            }
        }

        [Fact]
        public void SQLDocCommandLine_ParsesAndReadsBack()
        {
            // Mixes / and - prefixes, : and = separators, a double-dash flag and a value that
            // itself contains a colon.
            Parameters parameters = Parse("/server:localhost", "/database:Sales,HR", "/database:Audit", "-FileType=md",
                "/password:p:w", "--exclude_triggers", "/page:a4", "/verbose");

            Assert.Equal("localhost", parameters["server"]);
            // Repeated switches and comma lists accumulate into one ArrayList: Sales,HR and then
            // Audit give three entries.
            Assert.Equal(new[] { "Sales", "HR", "Audit" }, ((ArrayList)parameters["database"]).ToArray());
            // The key is found in lower case, and the alias md expands to markdown.
            Assert.Equal("markdown", parameters["filetype"]);
            // Only the first colon separates the switch from its value, so p:w stays whole.
            Assert.Equal("p:w", parameters["password"]);
            Assert.Equal(true, parameters["exclude_triggers"]);
            // The value comes back in the spec's case, A4, not the a4 that was typed.
            Assert.Equal("A4", parameters["page"]);
            // A switch that wasn't given reads as null.
            Assert.Null(parameters["project"]);
            Assert.True(CommandLine.IsVerboseMode);
            Assert.Equal(ExitCodes.OK, ExitCode.Value);
            // Parsing prints a banner: the title, a newline, then an underline of equals signs.
            Assert.StartsWith("SQL Doc" + Environment.NewLine + "===", m_Output.ToString());
        }

        [Theory]
        [InlineData("Unknown switch: /bogus. Use /help to list the switches.", ExitCodes.Usage, "/server:s", "/bogus")]
        [InlineData("At least one of these switches is required: /project, /server", ExitCodes.Usage, "/database:d")]
        [InlineData("The /html switch needs the /help switch as well.", ExitCodes.ZalriLio_Dependency, "/server:s", "/html")]
        [InlineData("'txt' is not a valid value for the /filetype switch.", ExitCodes.ZalriLio_InvalidValue, "/server:s", "/filetype:txt")]
        [InlineData("The /server switch is given more than once.", ExitCodes.ZalriLio_Duplication, "/server:a", "/server:b")]
        [InlineData("The /force switch does not take a value.", ExitCodes.ZalriLio_DoesNotAcceptValue, "/server:s", "/force:yes")]
        public void BadCommandLine_GivesMessageAndExitCode(string message, ExitCodes code, params string[] args)
        {
            // Each InlineData row checks the exception message and the exit code the parse set.
            var ex = Assert.Throws<CommandLineException>(() => Parse(args));

            Assert.Equal(message, ex.Message);
            Assert.Equal(code, ExitCode.Value);
        }

        [Fact]
        public void TargetTypeRules_CountEachRuleAndCloneKeepsItsOwnLists()
        {
            var rules = new TargetTypeRules("table");
            rules.AddRule(new Rule(RuleType.Include, "table", "name", RuleConstraintType.Matches, "a"));
            rules.AddRule(new Rule(RuleType.Include, "table", "name", RuleConstraintType.Matches, "b"));
            // Clone copies the rule lists, so the third rule added to the copy leaves the original
            // with two.
            var copy = (TargetTypeRules)rules.Clone();
            copy.AddRule(new Rule(RuleType.Include, "table", "name", RuleConstraintType.Matches, "c"));

            Assert.Equal(2, rules.Count);
            // Both rules share type Include and property name, so they fall into one list of two.
            Assert.Equal(2, rules[RuleType.Include, "name"].Count);
            Assert.Equal(3, copy.Count);
        }

        [Fact]
        public void Help_PrintsTextHelpAndReturnsNull()
        {
            // A help request prints help and returns null instead of Parameters, and the exit code
            // stays OK even with another switch given.
            Assert.Null(Parse("/?", "/verbose"));

            string help = m_Output.ToString();
            Assert.Contains("SQLDoc -", help);
            Assert.Contains("/project:<file>", help);
            Assert.Contains("/database:<database1>,<database2>,...,<databaseN>", help);
            Assert.Contains("/help (Alias: /?)", help);
            Assert.Contains("markdown (Alias: md) -", help);
            Assert.Contains("   64 - The command line is not valid", help);
            Assert.Equal(ExitCodes.OK, ExitCode.Value);
        }

        [Fact]
        public void HtmlHelp_PrintsOneHtmlPage()
        {
            // /html without /help is rejected (see the theory above), but with /help it switches
            // the help output to a single HTML page.
            Assert.Null(Parse("/help", "/html"));

            string help = m_Output.ToString();
            Assert.StartsWith("<!DOCTYPE HTML", help);
            Assert.Contains("<TITLE>SQL Doc Help</TITLE>", help);
            Assert.Contains("<H1 CLASS=\"ZalriLioCmdLine\">SQL Doc</H1>", help);
            Assert.Contains("&copy; ZalriLio", help);
            Assert.EndsWith("</BODY></HTML>", help);
        }
    }
}
