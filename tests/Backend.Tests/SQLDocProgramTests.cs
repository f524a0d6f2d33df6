/*
 * Drives the SQL Doc command line from arguments to exit code without a database server: a full
 * run stopped by the licence check, project setup against an unreachable server, refusal of CHM
 * output and of overwriting an earlier document, the file-type-to-style mapping, and password
 * masking. The constructor sends standard output and standard error into one StringWriter and
 * creates an empty temp folder. Dispose restores the console, disposes the command line, resets
 * the exit code lock and deletes the folder. Parse reads the argument spec embedded in the
 * command-line assembly, and Process runs a CommandProcessor and returns the exit code it leaves.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using Xunit;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.SQLDoc.CommandLine;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Usage;

namespace Backend.Tests
{
    // The exit code and the console are process-wide, as in the other command-line tests.
    [Collection("Console")]
    public sealed class SQLDocProgramTests : IDisposable
    {
        /// <summary>
        /// The console writers at construction time; Dispose puts them back.
        /// </summary>
        private readonly TextWriter m_Out = Console.Out;
        private readonly TextWriter m_Error = Console.Error;
        private readonly StringWriter m_Output = new StringWriter();
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "sqldoc-" + Guid.NewGuid().ToString("N"));

        public SQLDocProgramTests()
        {
            // Each test starts with the exit code lock reset.
            ExitCode.ResetLock();
            Console.SetOut(m_Output);
            Console.SetError(m_Output);
            // Every test writes only inside this folder, which Dispose deletes recursively.
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Console.SetOut(m_Out);
            Console.SetError(m_Error);
            CommandLine.Dispose();
            ExitCode.ResetLock();
            Directory.Delete(m_Folder, true);
        }

        private static Parameters Parse(params string[] args)
        {
            // The spec is an embedded resource of the assembly that holds CommandProcessor; the
            // stream is disposed once parsing is done.
            using (Stream spec = typeof(CommandProcessor).Assembly.GetManifestResourceStream("ZalriLio.SQLDoc.CommandLine.SQLDocCmdLineSpec.xml"))
            {
                return CommandLine.ParseCommandLine(spec, args, false);
            }
        }

        private static ExitCodes Process(params string[] args)
        {
            // Reset just before the run, so the code read afterwards comes from this run and not
            // from an earlier call such as SetupProject.
            ExitCode.ResetLock();
            new CommandProcessor(Parse(args)).Run(new SQLDocApplicationUsageHelper("SQLDoc", new Version(1, 0), "tests"));
            return ExitCode.Value;
        }

        [Fact]
        public void DocumentationRun_StopsAtTheLicenceCheck()
        {
            // Main returns the invalid-licence code as an int, prints the not-licensed message and
            // writes nothing to the output folder.
            Assert.Equal((int)ExitCodes.ZalriLio_InvalidLicence, SQLDocStartup.Main(new[] { "/server:127.0.0.1", "/database:Sales", "/outputfolder:" + m_Folder }));
            Assert.Contains("SQL Doc is not licensed", m_Output.ToString());
            Assert.Empty(Directory.GetFileSystemEntries(m_Folder));
        }

        [Fact]
        public void CommandProcessor_UnreachableServerEndsInItsError()
        {
            ExitCodes code;
            // Port 1 on the loopback address cannot be reached. SetupProject lets the SqlException
            // escape, while Process turns the same failure into GeneralError.
            Assert.Throws<SqlException>(() => CommandProcessor.SetupProject(Parse("/server:127.0.0.1,1", "/database:Sales"), out code));
            Assert.Equal(ExitCodes.GeneralError, Process("/server:127.0.0.1,1", "/database:Sales", "/outputfolder:" + m_Folder));

            // A saved project (here with no data source of its own) takes the server from /server.
            string projectFile = Path.Combine(m_Folder, "sales.sqldoc");
            // Saves an empty project so that /project has a file to load.
            new Project(false, null) { FilePathOfSave = projectFile }.SaveToDisk();
            Assert.Throws<SqlException>(() => CommandProcessor.SetupProject(Parse("/project:" + projectFile, "/server:127.0.0.1,1", "/database:Sales"), out code));
            // The failed setup wrote no HTML anywhere in the folder.
            Assert.Empty(Directory.GetFiles(m_Folder, "*.html", SearchOption.AllDirectories));
        }

        [Fact]
        public void CommandProcessor_RefusesChmWithoutTheHelpCompilerAndExistingOutputWithoutForce()
        {
            // /alldbs with /database adds the databases without reaching the server.
            string[] args = { "/server:127.0.0.1,1", "/database:Sales", "/alldbs", "/exclude_timestamp", "/outputfolder:" + m_Folder };
            Parameters chm = Parse(args[0], args[1], args[2], args[3], args[4], "/filetype:chm");
            ExitCodes code;
            // With filetype chm, setup throws SQLDocException and tells the user that HTML Help
            // Workshop must be installed.
            var refused = Assert.Throws<ZalriLio.SQLDoc.Engine.SQLDocException>(() => CommandProcessor.SetupProject(chm, out code));
            Assert.Contains("HTML Help Workshop must be installed", refused.Message);

            IProject project = CommandProcessor.SetupProject(Parse(args), out code);
            // Finds where this project's document would be written and puts a file there first.
            string output = new CommandLineDocumentationEngine(null).GetPathToGeneratedDocument(project);
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            File.WriteAllText(output, "earlier run");
            // Without a force flag the run ends in GeneralError and leaves the earlier file
            // unchanged.
            Assert.Equal(ExitCodes.GeneralError, Process(args));
            Assert.Equal("earlier run", File.ReadAllText(output));
        }

        [Fact]
        public void OutputStyleResolver_MapsEveryFileType()
        {
            // HTML is accepted in capitals, md and markdown both map to Markdown, and an unknown
            // type such as txt throws ArgumentException.
            Assert.Equal(OutputStyle.StandardHTML, OutputStyleResolver.ResolveEncodingType("HTML"));
            Assert.Equal(OutputStyle.FramedHTML, OutputStyleResolver.ResolveEncodingType("html-frames"));
            Assert.Equal(OutputStyle.CompiledHelp, OutputStyleResolver.ResolveEncodingType("chm"));
            Assert.Equal(OutputStyle.WordDoc, OutputStyleResolver.ResolveEncodingType("doc"));
            Assert.Equal(OutputStyle.WordDocx, OutputStyleResolver.ResolveEncodingType("docx"));
            Assert.Equal(OutputStyle.Pdf, OutputStyleResolver.ResolveEncodingType("pdf"));
            Assert.Equal(OutputStyle.Markdown, OutputStyleResolver.ResolveEncodingType("md"));
            Assert.Equal(OutputStyle.Markdown, OutputStyleResolver.ResolveEncodingType("markdown"));
            Assert.Throws<ArgumentException>(() => OutputStyleResolver.ResolveEncodingType("txt"));
        }

        [Fact]
        public void HidePasswords_MasksThePasswordInEveryForm()
        {
            // HidePasswords is private and static on Startup, so the test reaches it by
            // reflection.
            MethodInfo hide = typeof(Startup).GetMethod("HidePasswords", BindingFlags.NonPublic | BindingFlags.Static);
            var shown = (string[])hide.Invoke(null, new object[] { new[] { "/server:s", "/password:secret", "-PASSWORD=x", "password:y" } });
            // Slash, dash and bare forms, in any case and with a colon or an equals sign, all
            // become /password: followed by eight asterisks; other arguments pass through
            // unchanged.
            Assert.Equal(new[] { "/server:s", "/password:********", "/password:********", "/password:********" }, shown);
        }
    }
}
