/*
 * Turns a SQLCMD-mode script into plain T-SQL batches and runs them in order on one connection.
 * Parsing comes first: _readLines substitutes $(name) from a shared variable table, splits on GO,
 * applies :setvar and inlines :r files recursively into the same batch buffer. Execution then
 * sends each batch with no timeout and routes cancellation to SqlCommand.Cancel. Server messages
 * go to the logging strategy's Info, while SQL errors are logged through Error and wrapped as
 * DeploymentException.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;

namespace ZalriLio.Versioning.Core.SqlCommandExecution
{
    internal sealed class SqlCmdExecutor : ISqlCmdExecutor
    {
        /// <summary>
        /// The whole line must be GO, optionally followed by a repeat count and a -- comment, e.g.
        /// 'go 3 -- seed' captures 3. GO inside other text does not split.
        /// </summary>
        private static readonly Regex GoLine = new Regex(@"^\s*GO(?:\s+(\d+))?\s*(?:--.*)?$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Group 2 holds a quoted value, which may be empty, and group 3 holds a bare token. With
        /// ':setvar X' alone, neither group matches.
        /// </summary>
        private static readonly Regex SetVarLine = new Regex(@"^\s*:setvar\s+(\w+)(?:\s+(?:""(.*)""|(\S+)))?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex IncludeLine = new Regex(@"^\s*:r\s+(?:""(.+)""|(\S+))\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex OnErrorLine = new Regex(@"^\s*:on\s+error\s+(exit|ignore)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Variable = new Regex(@"\$\((\w+)\)");

        public void ExecuteSqlCmdScript(DatabaseConnectionInfo connection, string projectFolderPath, FileInfo scriptFile, CancellationToken cancellationToken, ISqlCmdLoggingStrategy loggingStrategy)
        {
            ExecuteSqlCmdScript(connection, projectFolderPath, File.ReadAllText(scriptFile.FullName), cancellationToken, loggingStrategy);
        }

        /// <summary>
        /// The whole script is read into batches before connecting, so a script error stops the
        /// run before anything reaches the server. The connection has no initial catalog, since
        /// the script may create the database.
        /// </summary>
        public void ExecuteSqlCmdScript(DatabaseConnectionInfo connection, string projectFolderPath, string script, CancellationToken cancellationToken, ISqlCmdLoggingStrategy loggingStrategy)
        {
            // Seeds DatabaseName from the full connection string's Initial Catalog, which is empty
            // if none is set. A :setvar DatabaseName in the script overwrites it, and lookups
            // ignore case.
            var variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["DatabaseName"] = new SqlConnectionStringBuilder(connection.ConnectionString).InitialCatalog
            };
            var batches = new List<string>();
            var current = new StringBuilder();
            // current is shared with nested :r calls, so an included file's lines join whatever
            // batch is open at the :r line.
            _readLines(script, projectFolderPath, variables, batches, current, 0);
            if (current.ToString().Trim().Length != 0)
            {
                batches.Add(current.ToString());
            }

            using (var sqlConnection = new SqlConnection(connection.ConnectionStringNoInitCatalog))
            {
                sqlConnection.InfoMessage += (sender, e) => loggingStrategy.Info(e.Message);
                try
                {
                    sqlConnection.Open();
                }
                catch (SqlException ex)
                {
                    throw _deploymentException($"Could not connect to server {sqlConnection.DataSource}: {ex.Message}", ex, loggingStrategy);
                }

                foreach (var batch in batches)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // CommandTimeout 0 removes the time limit, so cancellation is the only way to
                    // stop a running batch. The registration ties the token to this command only
                    // and is disposed after the batch.
                    using (var command = new SqlCommand(batch, sqlConnection) { CommandTimeout = 0 })
                    using (cancellationToken.Register(command.Cancel))
                    {
                        // The filter lets a SqlException raised while cancellation is requested
                        // propagate unwrapped instead of being reported as a batch failure.
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (SqlException ex) when (!cancellationToken.IsCancellationRequested)
                        {
                            throw _deploymentException($"A batch of the script failed: {ex.Message}", ex, loggingStrategy);
                        }
                    }
                }
                // A run cancelled during its last batch still ends in OperationCanceledException
                // instead of returning normally.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        private static void _readLines(string script, string projectFolderPath, IDictionary<string, string> variables, List<string> batches, StringBuilder current, int depth)
        {
            foreach (var rawLine in script.Replace("\r\n", "\n").Split('\n'))
            {
                // Substitution runs before the line is classified, so a variable can supply a GO,
                // a :r path or a :setvar value. An undefined name throws at once, even inside a
                // SQL comment or string.
                var line = Variable.Replace(rawLine, m => variables.TryGetValue(m.Groups[1].Value, out var value)
                    ? value
                    : throw new DeploymentException($"'{m.Groups[1].Value}' scripting variable not defined."));
                Match match;
                if ((match = GoLine.Match(line)).Success)
                {
                    // GO n queues the same batch n times, e.g. GO 3 adds it three times and GO 0
                    // adds none. Digits beyond the int range make int.Parse throw.
                    var count = match.Groups[1].Success ? int.Parse(match.Groups[1].Value) : 1;
                    if (current.ToString().Trim().Length != 0)
                    {
                        batches.AddRange(Enumerable.Repeat(current.ToString(), count));
                    }
                    current.Clear();
                }
                else if ((match = SetVarLine.Match(line)).Success)
                {
                    // With no value, group 3 is unmatched and its Value is empty, so ':setvar X'
                    // sets X to an empty string.
                    variables[match.Groups[1].Value] = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
                }
                else if ((match = IncludeLine.Match(line)).Success)
                {
                    var path = Path.Combine(projectFolderPath, match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
                    // depth is 0 for the top script, so a file at depth 33 that contains :r
                    // throws. This also ends an include cycle with an error instead of unbounded
                    // recursion.
                    if (depth > 32 || !File.Exists(path))
                    {
                        throw new DeploymentException(depth > 32 ? $":r nests too deeply at {path}." : $"The file {path} named by :r was not found.");
                    }
                    // The included file shares the variable table and the batch buffer, so its
                    // :setvar values remain defined afterwards and an unterminated batch continues
                    // in the including file.
                    _readLines(File.ReadAllText(path), projectFolderPath, variables, batches, current, depth + 1);
                }
                else if (OnErrorLine.IsMatch(line))
                {
                    // Each failure stops the run, so ":on error" needs nothing more.
                }
                else if (line.TrimStart().StartsWith(":", StringComparison.Ordinal))
                {
                    throw new DeploymentException($"Unsupported SQLCMD command: {line.Trim()}");
                }
                else
                {
                    current.Append(line).Append("\r\n");
                }
            }
        }

        private static DeploymentException _deploymentException(string message, SqlException ex, ISqlCmdLoggingStrategy loggingStrategy)
        {
            var errors = ex.Errors.Cast<SqlError>().Select(e => $"Msg {e.Number}, Level {e.Class}, State {e.State}, Line {e.LineNumber}: {e.Message}").ToList();
            foreach (var error in errors)
            {
                loggingStrategy.Error(error);
            }
            // The errors are logged before the exception is returned. Message stays the short
            // text, FullMessage appends one error per line, and the SqlException is kept as the
            // inner exception.
            return new DeploymentException(message, message + Environment.NewLine + string.Join(Environment.NewLine, errors), errors, ex);
        }
    }
}
