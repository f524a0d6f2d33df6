/*
 * Runs the data-compare command line in-process by calling its non-public Main through reflection.
 * Console output is redirected to a StringWriter, and the exit code is read from ExitCode after
 * each call. The constructor builds two scripts folders, A and B, with the same Country and Colour
 * table scripts and different Country data. The tests compare the folders, filter tables, sync B
 * to A while writing a script, and check exit codes for bad switches, missing or doubled sources,
 * an unreachable server and unusable scripts.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.SQLDataCompare.CommandLine;

namespace Backend.Tests
{
    // The program's Main sets the process exit code and writes to the console, so these tests share
    // the console collection.
    [Collection("Console")]
    public class SQLDataCompareTests : IDisposable
    {
        /// <summary>
        /// Id is an identity column, so the data scripts need IDENTITY_INSERT. GO separates the
        /// table script's batches.
        /// </summary>
        private const string CountryTable =
            "CREATE TABLE [dbo].[Country] ([Id] [int] NOT NULL IDENTITY(1, 1), [Name] [nvarchar] (50) NOT NULL, [Population] [decimal] (12, 2) NULL)\nGO\n" +
            "ALTER TABLE [dbo].[Country] ADD CONSTRAINT [PK_Country] PRIMARY KEY CLUSTERED ([Id])\nGO\n";
        /// <summary>
        /// Colour's data is the same in both folders and produces the "2 identical" line. Only
        /// Country's rows differ.
        /// </summary>
        private const string ColourTable = "CREATE TABLE [dbo].[Colour] ([Code] [char] (3) NOT NULL PRIMARY KEY, [Name] [nvarchar] (20) NULL)\n";
        private const string ColourData = "INSERT INTO [dbo].[Colour] ([Code], [Name]) VALUES ('RED', N'Red'), ('BLU', N'Blue')\n";

        /// <summary>
        /// Main is static and not public, so it is looked up with NonPublic | Static.
        /// </summary>
        private static readonly MethodInfo s_Main = typeof(Startup).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// The original writers are captured before the constructor redirects the console, so
        /// Dispose can put them back.
        /// </summary>
        private readonly TextWriter m_Out = Console.Out;
        private readonly TextWriter m_Error = Console.Error;
        private readonly StringWriter m_Output = new StringWriter();
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "SQLDataCompareTests-" + Guid.NewGuid().ToString("N"));
        private readonly string m_A;
        private readonly string m_B;

        public SQLDataCompareTests()
        {
            Console.SetOut(m_Output);
            // Standard error goes to the same writer, so error messages can be asserted from
            // m_Output.
            Console.SetError(m_Output);
            // Country: row 1 the same (67.75 and 67.750 are equal), row 2 changed, row 4 only in A, row 3 only in B.
            m_A = MakeScriptsFolder("A", "(1, N'France', 67.75), (2, N'Germany', 83.2), (4, N'Côte d''Ivoire', NULL)");
            m_B = MakeScriptsFolder("B", "(1, N'France', 67.750), (2, N'Germany', 80), (3, N'Spain', 47.4)");
        }

        public void Dispose()
        {
            Console.SetOut(m_Out);
            Console.SetError(m_Error);
            // The exit code is cleared here and before every Run, so a value left by one Main call
            // does not reach the next test.
            ExitCode.ResetLock();
            Directory.Delete(m_Folder, true);
        }

        private string MakeScriptsFolder(string name, string countryRows)
        {
            string folder = Path.Combine(m_Folder, name);
            Directory.CreateDirectory(Path.Combine(folder, "Tables"));
            Directory.CreateDirectory(Path.Combine(folder, "Data"));
            File.WriteAllText(Path.Combine(folder, "Tables", "dbo.Country.sql"), CountryTable);
            File.WriteAllText(Path.Combine(folder, "Tables", "dbo.Colour.sql"), ColourTable);
            File.WriteAllText(Path.Combine(folder, "Data", "dbo.Country_Data.sql"),
                "SET IDENTITY_INSERT [dbo].[Country] ON\nINSERT INTO [dbo].[Country] ([Id], [Name], [Population]) VALUES " + countryRows + "\nSET IDENTITY_INSERT [dbo].[Country] OFF\n");
            File.WriteAllText(Path.Combine(folder, "Data", "dbo.Colour_Data.sql"), ColourData);
            return folder;
        }

        private int Run(params string[] args)
        {
            ExitCode.ResetLock();
            // Clearing the writer means each assertion sees only the output of this call.
            m_Output.GetStringBuilder().Clear();
            // args is wrapped in an object array so Invoke passes the string array as Main's
            // single parameter instead of spreading its items.
            s_Main.Invoke(null, new object[] { args });
            return (int)ExitCode.Value;
        }

        [Fact]
        public void FolderToFolder_PrintsDifferencesPerTable_AndExitsWithDifferencesOrIdenticalCode()
        {
            // Comparing folders that differ is expected to exit with 0.
            Assert.Equal(0, Run("/scripts1:" + m_A, "/scripts2:" + m_B));
            string output = m_Output.ToString();
            // Colour's two rows match. Country has row 4 only in A, row 3 only in B, row 2
            // different and row 1 identical; each listing gives the keys in parentheses.
            Assert.Contains("dbo.Colour: 0 only in 1, 0 only in 2, 0 different, 2 identical", output);
            Assert.Contains("dbo.Country: 1 only in 1, 1 only in 2, 1 different, 1 identical" + Environment.NewLine +
                "    only in 1: (4)" + Environment.NewLine + "    only in 2: (3)" + Environment.NewLine + "    different: (2)", output);

            // Comparing a folder with itself is expected to exit with 63 and print that the
            // sources are identical.
            Assert.Equal(63, Run("/scripts1:" + m_A, "/scripts2:" + m_A));
            Assert.Contains("The data sources are identical.", m_Output.ToString());
        }

        [Fact]
        public void IncludeTable_ComparesOnlyTheTablesItsRegexMatches()
        {
            // The regex matches only Colour, whose data is identical, so the run exits with 63 and
            // Country never appears.
            Assert.Equal(63, Run("/scripts1:" + m_A, "/scripts2:" + m_B, @"/include:table:dbo\.Colour"));
            Assert.Contains("dbo.Colour:", m_Output.ToString());
            Assert.DoesNotContain("dbo.Country", m_Output.ToString());

            // The escaped bracketed form selects Country, which differs, so the run exits with 0.
            Assert.Equal(0, Run("/scripts1:" + m_A, "/scripts2:" + m_B, @"/include:table:\[dbo]\.\[Country]"));
            Assert.DoesNotContain("dbo.Colour", m_Output.ToString());
        }

        [Fact]
        public void Sync_RewritesTheSecondFoldersDataScript_AndWritesTheScript()
        {
            string scriptFile = Path.Combine(m_Folder, "sync.sql");

            Assert.Equal(0, Run("/scripts1:" + m_A, "/scripts2:" + m_B, "/sync", "/scriptfile:" + scriptFile));

            // The script runs inside one transaction with XACT_ABORT. It deletes B's extra row,
            // updates only the changed Population of row 2, and inserts A's extra row with its
            // explicit Id.
            Assert.Equal(new[]
            {
                "SET XACT_ABORT ON",
                "BEGIN TRANSACTION",
                "DELETE FROM [dbo].[Country] WHERE [Id] = 3",
                "UPDATE [dbo].[Country] SET [Population] = 83.2 WHERE [Id] = 2",
                "SET IDENTITY_INSERT [dbo].[Country] ON",
                "INSERT INTO [dbo].[Country] ([Id], [Name], [Population]) VALUES (4, N'Côte d''Ivoire', NULL)",
                "SET IDENTITY_INSERT [dbo].[Country] OFF",
                "COMMIT TRANSACTION",
            }, File.ReadAllLines(scriptFile));
            // B's Country data script is rewritten so that row 2 now holds A's value.
            Assert.Contains("INSERT INTO [dbo].[Country] ([Id], [Name], [Population]) VALUES (2, N'Germany', 83.2)",
                File.ReadAllText(Path.Combine(m_B, "Data", "dbo.Country_Data.sql")));
            // Colour had no differences, so its data file is left exactly as it was.
            Assert.Equal(ColourData, File.ReadAllText(Path.Combine(m_B, "Data", "dbo.Colour_Data.sql")));
            // After the sync the folders compare as identical, with exit code 63.
            Assert.Equal(63, Run("/scripts1:" + m_A, "/scripts2:" + m_B));

            // A rowversion column is left out of the rows; rows in a table script are not the folder's data.
            const string KeptTable = "CREATE TABLE [dbo].[Kept] ([Id] [int] NOT NULL PRIMARY KEY, [V] [nvarchar] (10) NULL, [RV] [rowversion])\nGO\n";
            File.WriteAllText(Path.Combine(m_A, "Tables", "dbo.Kept.sql"), KeptTable);
            File.WriteAllText(Path.Combine(m_A, "Data", "dbo.Kept_Data.sql"), "INSERT INTO [dbo].[Kept] ([Id], [V]) VALUES (2, N'b')\n");
            // B's row 1 sits in its table script, not its data file. After the sync, B's data file
            // is expected to hold only A's row 2, with the rowversion column left out, and a
            // second compare finds the folders identical.
            File.WriteAllText(Path.Combine(m_B, "Tables", "dbo.Kept.sql"), KeptTable + "INSERT INTO [dbo].[Kept] ([Id], [V]) VALUES (1, N'a')\n");
            Assert.Equal(0, Run("/scripts1:" + m_A, "/scripts2:" + m_B, "/sync"));
            Assert.Equal(new[] { "INSERT INTO [dbo].[Kept] ([Id], [V]) VALUES (2, N'b')" }, File.ReadAllLines(Path.Combine(m_B, "Data", "dbo.Kept_Data.sql")));
            Assert.Equal(63, Run("/scripts1:" + m_A, "/scripts2:" + m_B));
        }

        [Fact]
        public void Errors_GiveTheSpecsExitCodes()
        {
            // An unknown switch is expected to exit with 64 and name the switch.
            Assert.Equal(64, Run("/scripts1:" + m_A, "/scripts2:" + m_B, "/bogus"));
            Assert.Contains("Unknown switch: /bogus.", m_Output.ToString());

            // A missing second source is also expected to exit with 64, and the message lists the
            // switches that can supply it.
            Assert.Equal(64, Run("/scripts1:" + m_A));
            Assert.Contains("/server2, /scripts2", m_Output.ToString());

            // Giving the first source as both a scripts folder and a server is expected to exit
            // with 8.
            Assert.Equal(8, Run("/scripts1:" + m_A, "/server1:127.0.0.1", "/database1:Sales", "/scripts2:" + m_B));

            // A scripts folder that does not exist is expected to exit with 74.
            Assert.Equal(74, Run("/scripts1:" + Path.Combine(m_Folder, "missing"), "/scripts2:" + m_B));

            // Connect Timeout=1 shortens the failed connection attempt, which is expected to exit
            // with 69 and name the database and server.
            Assert.Equal(69, Run("/server1:127.0.0.1;Connect Timeout=1", "/database1:Sales", "/scripts2:" + m_B));
            Assert.Contains("Cannot connect to database 'Sales' on server '127.0.0.1'", m_Output.ToString());
        }

        [Fact]
        public void BadScripts_GiveParserOrDataErrorCodes_UnlessParserErrorsAreIgnored()
        {
            // An unparsable table script is expected to exit with 62, and the message gives the
            // file with the line number in parentheses.
            File.WriteAllText(Path.Combine(m_B, "Tables", "broken.sql"), "CREATE TABLE (");
            Assert.Equal(62, Run("/scripts1:" + m_A, "/scripts2:" + m_B));
            Assert.Contains("broken.sql(1)", m_Output.ToString());
            // With /ignoreParserErrors the broken file is skipped, and the run reports differences
            // with exit code 0.
            Assert.Equal(0, Run("/scripts1:" + m_A, "/scripts2:" + m_B, "/ignoreParserErrors"));

            // A function call where the script needs a literal value is a data error, so ignoring
            // parser errors does not help and the run exits with 65.
            File.WriteAllText(Path.Combine(m_A, "Data", "dbo.Colour_Data.sql"), "INSERT INTO [dbo].[Colour] ([Code], [Name]) VALUES ('GRN', UPPER(N'Green'))\n");
            Assert.Equal(65, Run("/scripts1:" + m_A, "/scripts2:" + m_B, "/ignoreParserErrors"));
            Assert.Contains("is not a literal", m_Output.ToString());
        }
    }
}
