using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.Legacy.CommandLine.Rules;
using ZalriLio.SQLCompare.Engine.DataCompare;

namespace ZalriLio.SQLDataCompare.CommandLine
{
    /// <summary>
    /// Runs a data comparison from the parsed command line: registers the two data sources (a live
    /// database or a scripts folder each), maps their tables by name, keeps those /include lets
    /// through, compares their rows by primary key and prints the differences per table; then writes
    /// the synchronization script to /scriptfile and, with /sync, makes the second source match the
    /// first. The exit code tells whether the sources were identical, or what stopped the run.
    /// </summary>
    public class Runner
    {
        // Exit codes of the spec that the legacy ExitCodes enumeration has no name for.
        private const ExitCodes HighLevelParserError = (ExitCodes)62;
        private const ExitCodes Identical = (ExitCodes)63;
        private const ExitCodes SqlServerError = (ExitCodes)126;

        private readonly Parameters m_Parameters;

        public Runner(Parameters parameters)
        {
            m_Parameters = parameters;
        }

        /// <summary>
        /// Sets the exit code: Identical when no compared table differs, OK when differences were
        /// found. A failure sets its exit code and is rethrown for Startup to report.
        /// </summary>
        public void Run()
        {
            try
            {
                ExitCode.Value = Compare() ? Identical : ExitCodes.OK;
            }
            catch (Exception exception)
            {
                ExitCode.Value = GetExitCode(exception);
                throw;
            }
        }

        private bool Compare()
        {
            DataSource source1 = CreateSource("1");
            DataSource source2 = CreateSource("2");
            if (source2 == null)
            {
                ExitCode.Value = ExitCodes.Usage;
                throw new CommandLineException("At least one of these switches is required: /server2, /scripts2");
            }

            var rules = new TableIncludeRules();
            m_Parameters.InitRules(rules, rules);
            TargetTypeRules tableRules = m_Parameters.Rules[TableIncludeRules.TargetType];
            StringComparer names = HasOption("CaseSensitiveObjectDefinition") ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            List<TableData> tables1 = Included(source1.GetTables(), tableRules);
            List<TableData> tables2 = Included(source2.GetTables(), tableRules);

            var differences = new List<TableDifference>();
            foreach (TableData table1 in tables1.OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                TableData table2 = tables2.FirstOrDefault(t => names.Equals(t.FullName, table1.FullName));
                if (table2 == null)
                {
                    Console.WriteLine("{0}: only in {1}; not compared", table1.FullName, source1);
                    continue;
                }
                source1.LoadRows(table1);
                source2.LoadRows(table2);
                TableDifference difference = TableDifference.Compare(table1, table2);
                if (difference == null)
                {
                    Console.WriteLine("{0}: the primary key is not in both sources; not compared", table1.FullName);
                    continue;
                }
                differences.Add(difference);
                Console.WriteLine("{0}: {1} only in 1, {2} only in 2, {3} different, {4} identical", table1.FullName,
                    difference.OnlyIn1.Count, difference.OnlyIn2.Count, difference.Different.Count, difference.IdenticalCount);
                PrintKeys("only in 1", difference, difference.OnlyIn1);
                PrintKeys("only in 2", difference, difference.OnlyIn2);
                PrintKeys("different", difference, difference.Different.Select(rows => rows[0]).ToList());
            }
            foreach (TableData table2 in tables2.Where(t => !tables1.Any(t1 => names.Equals(t1.FullName, t.FullName))))
            {
                Console.WriteLine("{0}: only in {1}; not compared", table2.FullName, source2);
            }

            List<TableDifference> changed = differences.Where(d => !d.IsIdentical).ToList();
            string scriptFile = (string)m_Parameters["scriptfile"];
            if (scriptFile != null)
            {
                using (var writer = new StreamWriter(scriptFile))
                {
                    SyncStatement.WriteScript(writer, changed);
                }
                Console.WriteLine("The synchronization script was written to {0}.", scriptFile);
            }
            if (m_Parameters["sync"] != null && changed.Count > 0)
            {
                source2.Synchronize(changed);
                Console.WriteLine("{0} was synchronized: {1} table(s).", source2, changed.Count);
            }
            Console.WriteLine(changed.Count == 0 ? "The data sources are identical." : "{0} of {1} compared table(s) differ.", changed.Count, differences.Count);
            return changed.Count == 0;
        }

        private DataSource CreateSource(string number)
        {
            var scripts = (string)m_Parameters["scripts" + number];
            if (scripts != null)
            {
                return new ScriptsFolder(scripts, m_Parameters["ignoreParserErrors"] != null);
            }
            var server = (string)m_Parameters["server" + number];
            if (server != null)
            {
                return new LiveDatabase(server, (string)m_Parameters["database" + number],
                    (string)m_Parameters["username" + number], (string)m_Parameters["password" + number]);
            }
            return null;
        }

        private bool HasOption(string option)
        {
            var options = m_Parameters["options"] as IList;
            return options != null && options.Cast<object>().Any(o => string.Equals(o.ToString(), option, StringComparison.OrdinalIgnoreCase));
        }

        private static List<TableData> Included(IList<TableData> tables, TargetTypeRules tableRules)
        {
            return tables.Where(t => tableRules == null || tableRules.ShouldInclude(TableIncludeRules.TargetType, t.Schema, t.Name)).ToList();
        }

        private static void PrintKeys(string heading, TableDifference difference, IList<object[]> rows)
        {
            if (rows.Count > 0)
            {
                IEnumerable<string> keys = rows.Select(row => "(" + string.Join(", ", difference.KeyIndexes.Select(i => SqlValue.ToLiteral(row[i]))) + ")");
                Console.WriteLine("    {0}: {1}", heading, string.Join(" ", keys));
            }
        }

        private static ExitCodes GetExitCode(Exception exception)
        {
            switch (exception)
            {
                case CommandLineException _:
                    // Its thrower set the exit code already; the first one set stays.
                    return ExitCodes.Usage;
                case ScriptParseException _:
                    return HighLevelParserError;
                case CannotConnectException _:
                    return ExitCodes.DatabaseUnavailable;
                case SqlException _:
                    return SqlServerError;
                case InvalidDataException _:
                    return ExitCodes.DataError;
                case UnauthorizedAccessException _:
                    return ExitCodes.NoPermission;
                case IOException _:
                    return ExitCodes.IOError;
                case ArgumentException _:
                    // A regular expression of /include, or the connection settings of a /server, that is not valid.
                    return ExitCodes.ZalriLio_InvalidValue;
                default:
                    return ExitCodes.UnhandledException;
            }
        }
    }
}
