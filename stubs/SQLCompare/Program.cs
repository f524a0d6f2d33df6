// Stands in for the SQL Compare command-line tool (an outside program). It compares two schemas
// object by object (scripts folders, or a live database reached through SqlClient), prints each
// object's status, writes the XML report and the update script where asked, and writes a scripts
// folder with /makescripts. Exit codes: 0 differences found, 63 identical, 79 not identical under
// /assertidentical, 62 unparsable script, 64 bad command line, 69 cannot connect, 74 file or folder
// error, 35 serial activation refused (exit codes are 8-bit here, so not 402).
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SQLCompare
{
    internal static class Program
    {
        private const int Different = 0, Identical = 63, NotIdentical = 79, ParserError = 62, UsageError = 64,
            CannotConnect = 69, UnhandledError = 70, IoError = 74, InvalidLicense = 35;

        private static int Main(string[] args)
        {
            var switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var flags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var arg in args)
            {
                if (!arg.StartsWith("/"))
                {
                    return Fail(UsageError, $"Unexpected argument '{arg}'.");
                }
                var colon = arg.IndexOf(':');
                var name = colon < 0 ? arg.Substring(1) : arg.Substring(1, colon - 1);
                var value = colon < 0 ? null : arg.Substring(colon + 1);
                if (name.Equals("include", StringComparison.OrdinalIgnoreCase) || name.Equals("exclude", StringComparison.OrdinalIgnoreCase))
                    flags.Add(name + ":" + value);
                else if (value == null)
                    flags.Add(name);
                else
                    switches[name] = value;
            }

            // Neither activation nor deactivation is carried out in this stub. Both print a notice
            // and exit with InvalidLicense, whereas the command-line tool it imitates contacts its
            // licensing service to activate or deactivate the serial.
            if (switches.ContainsKey("activateSerial") || flags.Contains("deactivateSerial"))
            {
                Console.WriteLine(switches.ContainsKey("activateSerial") ? "Activating serial number." : "Deactivating serial number.");
                Console.WriteLine(new string('=', 78));
                Console.WriteLine("Serial numbers are activated through the licensing service, which this build does not include.");
                return Fail(InvalidLicense, "Serial number activation refused: no licensing service is available.");
            }
            if (flags.Contains("?"))
            {
                Console.WriteLine("SQLCompare /scripts1:<folder> | /server1:<server> /database1:<db> [/username1: /password1:]");
                Console.WriteLine("           [the same with 2] [/makescripts:<folder>] [/scriptFile:<file>] [/report:<file> /reportType:Xml]");
                return 0;
            }

            try
            {
                var ignoreParserErrors = flags.Contains("ignoreParserErrors");
                var source = ReadSchema(switches, "1", ignoreParserErrors);
                if (switches.TryGetValue("makescripts", out var makeScripts))
                {
                    return MakeScriptsFolder(source, makeScripts, flags.Contains("force"));
                }
                var target = ReadSchema(switches, "2", ignoreParserErrors);
                return Compare(source, target, switches, flags);
            }
            catch (ToolException exception)
            {
                return Fail(exception.ExitCode, exception.Message);
            }
            catch (IOException exception)
            {
                return Fail(IoError, exception.Message);
            }
            catch (UnauthorizedAccessException exception)
            {
                return Fail(IoError, exception.Message);
            }
        }

        private static int Fail(int exitCode, string message)
        {
            Console.Error.WriteLine(message);
            return exitCode;
        }

        private static Schema ReadSchema(IDictionary<string, string> switches, string suffix, bool ignoreParserErrors)
        {
            if (switches.TryGetValue("scripts" + suffix, out var folder))
            {
                if (!Directory.Exists(folder))
                    throw new ToolException(IoError, $"The scripts folder '{folder}' does not exist.");
                return Schema.FromScriptsFolder(folder, ignoreParserErrors, ParserError);
            }
            if (switches.TryGetValue("server" + suffix, out var server) && switches.TryGetValue("database" + suffix, out var database))
            {
                var parts = server.Split(new[] { ';' }, 2);
                var builder = new SqlConnectionStringBuilder(parts.Length > 1 ? parts[1].Trim() : string.Empty)
                {
                    DataSource = parts[0], InitialCatalog = database, ConnectTimeout = 5
                };
                if (switches.TryGetValue("username" + suffix, out var userName))
                {
                    builder.UserID = userName;
                    builder.Password = switches.TryGetValue("password" + suffix, out var password) ? password : string.Empty;
                }
                else
                {
                    builder.IntegratedSecurity = true;
                }
                try
                {
                    using (var connection = new SqlConnection(builder.ConnectionString))
                    {
                        connection.Open();
                    }
                }
                catch (Exception exception) when (exception is SqlException || exception is InvalidOperationException || exception is PlatformNotSupportedException)
                {
                    throw new ToolException(CannotConnect, $"Cannot connect to database '{database}' on server '{parts[0]}': {exception.Message}");
                }
                // The live source is only probed with a connect-and-close. Even when that
                // succeeds, this stub exits with UnhandledError, unlike the command-line tool it
                // imitates, which reads the live database's schema and compares it.
                throw new ToolException(UnhandledError, $"Connected to '{database}' on '{parts[0]}', but this stand-in reads schemas from scripts folders only.");
            }
            throw new ToolException(UsageError, $"Data source {suffix} is missing: give /scripts{suffix}, or /server{suffix} and /database{suffix}.");
        }

        private static int MakeScriptsFolder(Schema source, string folder, bool force)
        {
            if (Directory.Exists(folder) && Directory.EnumerateFileSystemEntries(folder).Any() && !force)
                return Fail(IoError, $"The folder '{folder}' is not empty; use /force to write into it.");
            foreach (var dbObject in source.Objects.Values)
            {
                var path = Path.Combine(folder, dbObject.Folder, dbObject.FileName);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, dbObject.Script);
            }
            Console.WriteLine($"Wrote {source.Objects.Count} object scripts to '{folder}'.");
            return Different;
        }

        private static int Compare(Schema source, Schema target, IDictionary<string, string> switches, ISet<string> flags)
        {
            var keys = source.Objects.Keys.Union(target.Objects.Keys.Where(key => !flags.Contains("exclude:Additional") || source.Objects.ContainsKey(key)))
                .OrderBy(key => key, StringComparer.OrdinalIgnoreCase).ToList();
            var differences = new List<XElement>();
            var different = 0;
            foreach (var key in keys)
            {
                source.Objects.TryGetValue(key, out var inSource);
                target.Objects.TryGetValue(key, out var inTarget);
                var status = inSource == null ? "only in target" : inTarget == null ? "only in source" : inSource.Definition == inTarget.Definition ? "equal" : "different";
                var any = inSource ?? inTarget;
                Console.WriteLine($"{any.Type} {any.Name} {(status == "equal" ? "==" : status == "different" ? "<>" : status == "only in source" ? ">>" : "<<")}");
                if (status != "equal")
                    different++;
                if (status != "equal" || flags.Contains("include:Identical"))
                {
                    differences.Add(new XElement("difference", new XAttribute("objecttype", any.Type), new XAttribute("status", status),
                        new XElement("object", new XAttribute("id", "1"), inSource?.Name ?? string.Empty),
                        new XElement("object", new XAttribute("id", "2"), inTarget?.Name ?? string.Empty)));
                }
            }

            var warnings = new List<string>();
            if (switches.TryGetValue("scriptFile", out var scriptFile))
            {
                File.WriteAllText(scriptFile, UpdateScript(source, target, keys, warnings));
            }
            if (flags.Contains("showWarnings"))
            {
                warnings.ForEach(warning => Console.WriteLine("Warning: (High) " + warning));
            }
            if (switches.TryGetValue("report", out var report))
            {
                new XDocument(new XElement("comparison",
                    new XElement("datasources", DataSource("1", switches), DataSource("2", switches)),
                    new XElement("differences", differences))).Save(report);
            }

            if (different == 0)
            {
                Console.WriteLine("The schemas are identical.");
                return flags.Contains("assertidentical") && scriptFile == null ? Different : Identical;
            }
            Console.WriteLine($"{different} objects differ.");
            return flags.Contains("assertidentical") && scriptFile == null ? NotIdentical : Different;
        }

        private static XElement DataSource(string suffix, IDictionary<string, string> switches)
        {
            var folder = switches.TryGetValue("scripts" + suffix, out var scripts);
            return new XElement("datasource", new XAttribute("id", suffix), new XAttribute("type", folder ? "folder" : "live"),
                new XElement("server", folder ? "Scripts" : switches["server" + suffix]),
                new XElement("database", folder ? scripts : switches["database" + suffix]));
        }

        /// <summary>
        /// Drops what the target has and the source lacks or holds differently (dependents first),
        /// then creates what the source has and the target lacks or holds differently.
        /// </summary>
        private static string UpdateScript(Schema source, Schema target, IList<string> keys, IList<string> warnings)
        {
            var script = new List<string> { "SET NUMERIC_ROUNDABORT OFF", "SET ANSI_PADDING, ANSI_WARNINGS, CONCAT_NULL_YIELDS_NULL, ARITHABORT, QUOTED_IDENTIFIER, ANSI_NULLS ON" };
            var drops = keys.Where(key => target.Objects.ContainsKey(key) && (!source.Objects.ContainsKey(key) || source.Objects[key].Definition != target.Objects[key].Definition))
                .Select(key => target.Objects[key]).OrderByDescending(o => o.Order);
            foreach (var dbObject in drops)
            {
                if (dbObject.Type == "table")
                    warnings.Add($"The table {dbObject.Name} is dropped{(source.Objects.ContainsKey(dbObject.Key) ? " and rebuilt" : string.Empty)}; the data it holds will be lost.");
                script.Add($"PRINT N'Dropping {dbObject.Type} {dbObject.Name.Replace("'", "''")}'");
                script.Add($"DROP {dbObject.SqlType} {dbObject.Name}");
            }
            var creates = keys.Where(key => source.Objects.ContainsKey(key) && (!target.Objects.ContainsKey(key) || source.Objects[key].Definition != target.Objects[key].Definition))
                .Select(key => source.Objects[key]).OrderBy(o => o.Order);
            foreach (var dbObject in creates)
            {
                script.Add($"PRINT N'Creating {dbObject.Type} {dbObject.Name.Replace("'", "''")}'");
                script.AddRange(dbObject.Batches);
            }
            return string.Join(Environment.NewLine, script.Select(batch => batch.TrimEnd() + Environment.NewLine + "GO")) + Environment.NewLine;
        }
    }

    internal sealed class ToolException : Exception
    {
        public ToolException(int exitCode, string message) : base(message)
        {
            ExitCode = exitCode;
        }

        public int ExitCode { get; }
    }
}
