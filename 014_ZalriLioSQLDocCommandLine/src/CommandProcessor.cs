/*
 * Turns parsed command-line switches into a documentation project and runs it. SetupProject either
 * builds a new project from the server, login and database switches, or loads a project file and
 * overrides its connection settings. It then applies the text, exclusion, output-style,
 * output-option, folder and alias switches. Database selection goes through AddMissingDbs, which
 * lists the server's databases, skips unusable ones and reports DatabaseUnavailable through an out
 * exit code. Run calls SetupProject, then RunProject, which refuses to overwrite existing
 * documentation unless forced. Run maps the listed exception types to a general-error exit code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using log4net;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLDoc.Engine;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer.CHM;
using ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Usage;
using ZalriLio.SQLDoc.Engine.Utils;
using AuthenticationType = ZalriLio.SQLCompare.Engine.AuthenticationType;
using ConnectionProperties = ZalriLio.SQLCompare.Engine.ConnectionProperties;
using IDataSource = ZalriLio.SQLCompare.Engine.IDataSource;
using LiveDatabaseSource = ZalriLio.SQLCompare.Engine.LiveDatabaseSource;
using SQLDocProject = ZalriLio.SQLDoc.Engine.Project.Project;

namespace ZalriLio.SQLDoc.CommandLine
{
    internal class CommandProcessor
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(CommandProcessor));

        /// <summary>
        /// The parsed switches, kept from construction until Run reads them.
        /// </summary>
        private readonly Parameters m_Parms;

        public CommandProcessor(Parameters parameters)
        {
            m_Parms = parameters;
        }

        /// <summary>
        /// Builds the project in a fixed order: connection and database selection first, then
        /// descriptive text, section exclusions, output style, output options, folder and alias.
        /// exitCode starts as Success, and only database selection changes it, to
        /// DatabaseUnavailable when some database could not be used. The project is still returned
        /// in that case, and Run stores the code after documenting. Unknown database names, an
        /// empty selection or a missing CHM compiler throw instead.
        /// </summary>
        [DoNotCaptureVariables]
        public static IProject SetupProject(Parameters parameters, out ExitCodes exitCode)
        {
            string password = parameters[Arguments.PASSWORD] as string;
            string username = parameters[Arguments.USERNAME] as string;
            string server = parameters[Arguments.SERVER] as string;
            string projectFile = parameters[Arguments.PROJECT] as string;
            // /database arrives as an ArrayList of names. Any other value, including an absent
            // switch, becomes null, which later means no list was given.
            IEnumerable<string> databaseArgs = parameters[Arguments.DATABASE] is ArrayList
                ? ((ArrayList)parameters[Arguments.DATABASE]).Cast<string>()
                : null;
            // The names are copied into a List because SetupAndCheckDatabasesForProject removes
            // unavailable names from it.
            IList<string> databases = databaseArgs == null ? null : new List<string>(databaseArgs);
            // This is null when /alldbs is absent, so the HasValue checks below tell "absent"
            // apart from "false".
            bool? allDbs = parameters[Arguments.ALL_DBS] as bool?;
            string outputStyle = parameters[Arguments.OUTPUT_STYLE] as string;
            string serverAlias = parameters[Arguments.SERVER_ALIAS] as string;
            exitCode = ExitCodes.Success;

            IProject project;
            if (string.IsNullOrEmpty(projectFile))
            {
                project = SetupNewProject(server, username, password, databases, allDbs, outputStyle, ref exitCode, serverAlias);
            }
            else
            {
                s_Logger.Debug(string.Format("Opening project file {0}", projectFile));
                project = SQLDocProject.LoadFromDisk(projectFile, false);
                // Server and credential overrides run before database selection, because the
                // selection below connects through the project's default data source.
                MaybeOverrideProjectServerSettings(project, server, username, password);
                // With a project file, /alldbs keeps the saved items and adds every usable
                // database not already present. /database clears the saved items and adds only the
                // named ones. With neither switch, the saved selection is used, and an empty
                // selection is an error. When both switches are given, /alldbs wins.
                if (allDbs.HasValue && allDbs.Value)
                {
                    exitCode = AddMissingDbs(project, null, null);
                }
                else if (databases != null)
                {
                    project.RemoveAllProjectItems();
                    SetupAndCheckDatabasesForProject(out exitCode, project, databases);
                }
                else
                {
                    DatabaseManager databaseManager = new DatabaseManager(project, GetSQLServerEx((LiveDatabaseSource)project.DefaultDataSource));
                    project.SetProjectItems(databaseManager.GetDatabaseList(false));
                    if (!project.SelectedProjectItems.Any())
                    {
                        throw new SQLDocException("The project file doesn't specify any databases to document. Use the /database:<databases> or /alldbs switch, and try again.");
                    }
                }
            }

            // The force switch is looked up by its literal name, and only its presence counts.
            if (parameters["force"] != null)
            {
                project.UserForced = true;
            }

            // Each of these leaves the project's value unchanged when the switch is absent or
            // empty.
            MaybeSetStringProperty(parameters[Arguments.DESCRIPTION], project, p => p.ProjectDescription);
            MaybeSetStringProperty(parameters[Arguments.COPYRIGHT], project, p => p.Copyright);
            MaybeSetStringProperty(parameters[Arguments.COPYRIGHTAUTHOR], project, p => p.Author);
            MaybeSetStringProperty(parameters[Arguments.NAME], project, p => p.Name);

            // Exclusion switches count by presence only; their values are never read.
            if (parameters[Arguments.EXCLUDECREATIONSCRIPTS] != null)
            {
                project.ExcludeTopLevel(Sections.SQLScript);
            }
            if (parameters[Arguments.EXCLUDE_TRIGGERS] != null)
            {
                project.ExcludeTopLevel(Sections.Triggers);
                // DDL triggers are also switched off per database, but only for the databases
                // selected by this point, which is why database selection has to come first.
                ExcludeObjectTypeForAllDatabase(project, SQLDocObjectType.DdlTrigger);
            }
            if (parameters[Arguments.EXCLUDE_INDEXES] != null)
            {
                project.ExcludeTopLevel(Sections.Indexes);
            }
            if (parameters[Arguments.EXCLUDE_FORIEGNKEYS] != null)
            {
                project.ExcludeTopLevel(Sections.ForeignKeys);
            }
            if (parameters[Arguments.EXCLUDE_CHECKCONTSTAINTS] != null)
            {
                project.ExcludeTopLevel(Sections.CheckConstraints);
            }
            if (parameters[Arguments.EXCLUDE_PERMISSIONS] != null)
            {
                project.ExcludeTopLevel(Sections.DatabaseLevelPermissions);
                project.ExcludeTopLevel(Sections.Permissions);
            }

            if (!string.IsNullOrEmpty(outputStyle))
            {
                // An explicit /filetype replaces the project's saved style, and a name the
                // resolver cannot map throws.
                project.OutputStyle = OutputStyleResolver.ResolveEncodingType(outputStyle);
            }
            // The check comes after resolution, so a CHM style saved in a project file also
            // requires the compiler.
            if (project.OutputStyle == OutputStyle.CompiledHelp)
            {
                VerifyThatCHMCompilerInstalled();
            }

            SetupOutputOptions(project, parameters[Arguments.EXCLUDE_TIMESTAMP] as bool?, parameters[Arguments.PAGE_PAPER_SIZE] as string);

            string outputFolder = parameters[Arguments.OUTPUTFOLDER] as string;
            if (!string.IsNullOrEmpty(outputFolder))
            {
                // A relative folder is resolved against the current directory, so "docs" given
                // while running in C:\work becomes C:\work\docs.
                if (!Path.IsPathRooted(outputFolder))
                {
                    outputFolder = Path.GetFullPath(outputFolder);
                }
                project.OutputPath = outputFolder;
            }

            // As in SetupNewProject, the alias replaces the one saved in the project.
            if (!string.IsNullOrWhiteSpace(serverAlias))
            {
                project.SetOption(ProjectOption.ServerAlias, serverAlias);
            }

            return project;
        }

        /// <summary>
        /// Builds and documents the project. Each of the listed exception types, and types derived
        /// from them, becomes ExitCodes.GeneralError with a log entry; any other exception
        /// propagates to the caller. The exit code from SetupProject is stored only after
        /// RunProject returns, so it is lost if RunProject throws.
        /// </summary>
        public void Run(ISQLDocUsage usage)
        {
            try
            {
                ExitCodes exitCode;
                RunProject(SetupProject(m_Parms, out exitCode), m_Parms[Arguments.VIEWOUTPUT_GENERATED] as bool?, usage);
                if (exitCode != ExitCodes.Success)
                {
                    // A Success from setup leaves ExitCode.Value untouched rather than resetting
                    // it.
                    ExitCode.Value = exitCode;
                }
            }
            catch (FatalExecutionException ex)
            {
                ExitCode.Value = ExitCodes.GeneralError;
                s_Logger.Fatal(ex.Message, ex);
            }
            catch (ExecutionException ex)
            {
                // The exception object is logged only when it wraps an inner exception; otherwise
                // only the message is written.
                s_Logger.Error(ex.Message, ex.InnerException == null ? null : ex);
                ExitCode.Value = ExitCodes.GeneralError;
            }
            catch (CommandLineException ex)
            {
                ExitCode.Value = ExitCodes.GeneralError;
                s_Logger.Fatal(ex.Message, ex);
            }
            catch (ApplicationException ex)
            {
                ExitCode.Value = ExitCodes.GeneralError;
                s_Logger.Error(ex.Message, ex);
            }
            catch (SqlException ex)
            {
                ExitCode.Value = ExitCodes.GeneralError;
                s_Logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Connects a console engine to the project's default data source and registers every
        /// project item. It refuses to run when documentation already exists, unless project.Forced
        /// or UserForced is set; UserForced comes from the force switch. Only a Success result is
        /// reported; any other result returns without logging here and without changing the exit
        /// code.
        /// </summary>
        [DoNotCaptureVariables]
        private static void RunProject(IProject project, bool? viewFileOnCreation, ISQLDocUsage usage)
        {
            using (CommandLineDocumentationEngine engine = new CommandLineDocumentationEngine(usage))
            {
                // The cast requires the default data source to be a LiveDatabaseSource; any other
                // kind throws InvalidCastException here.
                LiveDatabaseSource dataSource = (LiveDatabaseSource)project.DefaultDataSource;
                engine.SetDatabaseManager(project, GetSQLServerEx(dataSource));
                engine.DatabaseManager.SetDatabaseList(project.AllProjectItems);

                if (!project.Forced && !project.UserForced && engine.HasBeenDocumented(project))
                {
                    throw new FatalExecutionException("SQL Doc cannot generate documentation because documentation file for this project already exists. To overwrite the existing documentation file, run the command with the /force switch.\r\nExample: SQLDoc /project:MyProject.sqldoc /filetype:chm /force\r\n");
                }

                if (engine.GoDocument(project, dataSource.ServerName) == ProgressExecResult.Success)
                {
                    string generatedFile = Path.GetFullPath(engine.GetPathToGeneratedDocument(project));
                    s_Logger.Info(string.Format("Generated file \"{0}\"", generatedFile));
                    s_Logger.Info("Successfully documented " + project.Name + "(" + project.FilePathOfSave + ")");
                    Console.WriteLine("Successfully documented " + project.Name + "(" + project.FilePathOfSave + ")");

                    if (viewFileOnCreation.HasValue && viewFileOnCreation.Value)
                    {
                        try
                        {
                            // With UseShellExecute, the shell opens the file with the program
                            // associated with its type. A Win32Exception from that is only logged
                            // and does not change the exit code.
                            Process.Start(new ProcessStartInfo(generatedFile) { UseShellExecute = true });
                        }
                        catch (Win32Exception ex)
                        {
                            s_Logger.Error(string.Format("Could not display file {0}", generatedFile), ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the source's security mode, server, login, password and save-password flag into
        /// the server object that the database manager uses.
        /// </summary>
        private static SQLServerEx GetSQLServerEx(LiveDatabaseSource dataSource)
        {
            return new SQLServerEx(dataSource.IntegratedSecurity, dataSource.ServerName, dataSource.UserName, dataSource.Password, dataSource.SavePassword);
        }

        /// <summary>
        /// Adds the named databases that are usable and removes from the list the ones found
        /// unusable, so they do not count as missing. It then throws for any name still not
        /// selected. For /database:A,B,C, where B is offline and C does not exist, A is added, B is
        /// dropped with DatabaseUnavailable, and C raises "Could not find database named C". The
        /// caller's list is changed in place.
        /// </summary>
        private static void SetupAndCheckDatabasesForProject(out ExitCodes exitCode, IProject project, IList<string> databases)
        {
            List<SQLDatabase> notAvailable = new List<SQLDatabase>();
            // The predicate is applied only to usable databases, so the unavailable list and the
            // exit code cover every database on the server, named or not.
            exitCode = AddMissingDbs(project, db => databases.Contains(db.DatabaseName), notAvailable);
            foreach (SQLDatabase database in notAvailable)
            {
                databases.Remove(database.DatabaseName);
            }
            CheckAllDatabasesSelected(databases, project);
        }

        private static void VerifyThatCHMCompilerInstalled()
        {
            if (!CHMHelper.IsCHMCompilerInstalled)
            {
                throw new SQLDocException("To create CHM documentation Microsoft HTML Help Workshop must be installed on your computer.  This program is required to compile a CHM file.\r\n\r\nFor more information and to download Microsoft HTML Workshop, go to the support page.");
            }
        }

        /// <summary>
        /// Sets the inclusion option for the object type to false for each database selected so
        /// far; items added later are not affected.
        /// </summary>
        private static void ExcludeObjectTypeForAllDatabase(IProject project, SQLDocObjectType sqlDocObjectType)
        {
            foreach (ProjectItem item in project.SelectedProjectItems)
            {
                IProjectOptions options = project;
                options.SetOption(options.UriHelper.UriForInclusion(item.DatabaseName, sqlDocObjectType, (Section)null), false);
            }
        }

        /// <summary>
        /// The timestamp flag is inverted: /exclude_timestamp true turns appending off, false turns
        /// it on, and an absent switch leaves the project's setting. The paper size string is
        /// stored as given.
        /// </summary>
        private static void SetupOutputOptions(IProject project, bool? excludeTimeStamp, string paperPageSize)
        {
            if (excludeTimeStamp.HasValue)
            {
                project.OutputNameAppendTimestamp = !excludeTimeStamp.Value;
            }
            if (!string.IsNullOrEmpty(paperPageSize))
            {
                project.SetOption(ProjectOption.WordPaperSize, paperPageSize);
            }
        }

        /// <summary>
        /// Creates a project from /server. No username selects Windows authentication; a username
        /// selects SQL authentication with the given password, or an empty one when none was given.
        /// /alldbs together with /database adds the named databases directly, skipping the
        /// availability, credential and existence checks. /database alone goes through those
        /// checks, and otherwise every usable database is added. exitCode stays Success on the
        /// first path.
        /// </summary>
        [DoNotCaptureVariables]
        private static IProject SetupNewProject(string server, string username, string password, IList<string> databases, bool? allDbs, string outputStyle, ref ExitCodes exitCode, string serverAlias)
        {
            // When /server is empty, RequireArgument throws FatalExecutionException, which Run
            // logs as fatal.
            RequireArgument(Arguments.SERVER, server, "a project file has not been specified");

            SQLDocProject project = new SQLDocProject(false, (ISQLQueryExecutor)null);
            LiveDatabaseSource dataSource = new LiveDatabaseSource { ServerName = server };
            if (string.IsNullOrEmpty(username))
            {
                dataSource.AuthenticationType = AuthenticationType.WindowsIntegrated;
            }
            else
            {
                dataSource.UserName = username;
                dataSource.Password = password ?? "";
                dataSource.AuthenticationType = AuthenticationType.SqlPassword;
            }

            if (string.IsNullOrEmpty(outputStyle))
            {
                // When /filetype was given, SetupProject sets the style after this method returns.
                project.OutputStyle = OutputStyle.StandardHTML;
            }

            project.DefaultDataSource = (IDataSource)dataSource;

            if (databases != null && allDbs.HasValue && allDbs.Value)
            {
                foreach (string database in databases)
                {
                    dataSource.DatabaseName = database;
                    // The same source object has its DatabaseName changed on each pass and is
                    // cloned before it is added.
                    project.AddNewProjectItem(dataSource.Clone());
                }
            }
            else if (databases != null)
            {
                SetupAndCheckDatabasesForProject(out exitCode, project, databases);
            }
            else
            {
                exitCode = AddMissingDbs(project, null, null);
            }

            if (!string.IsNullOrWhiteSpace(serverAlias))
            {
                // The engine has one option for the alias: it names the server node, and the
                // file names are sanitized from the node names.
                project.SetOption(ProjectOption.ServerAlias, serverAlias);
            }

            return project;
        }

        /// <summary>
        /// Names are compared with ==, so matching is exact and case-sensitive, and the first
        /// unmatched name throws.
        /// </summary>
        private static void CheckAllDatabasesSelected(IEnumerable<string> databases, IProject project)
        {
            foreach (string database in databases)
            {
                if (!project.SelectedProjectItems.Any(item => item.DatabaseName == database))
                {
                    throw new SQLDocException("Could not find database named " + database);
                }
            }
        }

        /// <summary>
        /// Null, an empty string and an empty string sequence all count as missing.
        /// </summary>
        [DoNotCaptureVariables]
        private static void RequireArgument(string argumentName, object argumentValue, string because)
        {
            if (argumentValue == null
                || (argumentValue is string && string.IsNullOrEmpty((string)argumentValue))
                || (argumentValue is IEnumerable<string> && !((IEnumerable<string>)argumentValue).Any()))
            {
                throw new FatalExecutionException("The argument " + argumentName + " is required because " + because + ". See the /help option for more information.");
            }
        }

        /// <summary>
        /// Overrides apply only when the default source is a live database. They then apply to that
        /// source and to each selected item's live source; unselected items keep their saved
        /// settings.
        /// </summary>
        [DoNotCaptureVariables]
        private static void MaybeOverrideProjectServerSettings(IProject project, string server, string username, string password)
        {
            LiveDatabaseSource defaultSource = project.DefaultDataSource as LiveDatabaseSource;
            if (defaultSource == null)
            {
                return;
            }

            MaybeOverrideSourceServerSettings(defaultSource, server, username, password);
            foreach (ProjectItem item in project.SelectedProjectItems)
            {
                LiveDatabaseSource itemSource = item.DataSource as LiveDatabaseSource;
                if (itemSource != null)
                {
                    MaybeOverrideSourceServerSettings(itemSource, server, username, password);
                }
            }
        }

        /// <summary>
        /// A username forces SQL authentication with that login and the given password, even a null
        /// one. A server without a username switches to Windows authentication, so a project saved
        /// with a SQL login and run with only /server:X connects to X with Windows credentials. A
        /// password alone replaces the saved one only on a source not using integrated security.
        /// With none of these switches, nothing changes.
        /// </summary>
        [DoNotCaptureVariables]
        private static void MaybeOverrideSourceServerSettings(LiveDatabaseSource source, string server, string username, string password)
        {
            if (server != null)
            {
                source.ServerName = server;
            }
            // IntegratedSecurity is read here before the authentication type can change further
            // down.
            if (password != null && !source.IntegratedSecurity)
            {
                source.Password = password;
            }
            if (!string.IsNullOrEmpty(username))
            {
                source.UserName = username;
                source.Password = password;
                source.AuthenticationType = AuthenticationType.SqlPassword;
                return;
            }
            if (server != null)
            {
                source.AuthenticationType = AuthenticationType.WindowsIntegrated;
            }
        }

        /// <summary>
        /// Sets the property named by a lambda such as p =&gt; p.Name. The lambda body must be a
        /// direct property access; a field or any other expression fails the casts with
        /// InvalidCastException. Absent or empty input leaves the property unchanged.
        /// </summary>
        [DoNotCaptureVariables]
        private static void MaybeSetStringProperty<T>(object input, T outObj, Expression<Func<T, string>> outExpr)
        {
            string value = input as string;
            if (!string.IsNullOrEmpty(value))
            {
                ((PropertyInfo)((MemberExpression)outExpr.Body).Member).SetValue(outObj, value, null);
            }
        }

        /// <summary>
        /// Walks every database the server lists and treats each as unavailable, usable, or failing
        /// the credential check. A usable database is added only when the project has no item for
        /// it and the predicate accepts it; a null predicate accepts all. Each unavailable or
        /// failing database is logged, added to notAvailable when that list is given, and sets the
        /// result to DatabaseUnavailable, which otherwise stays Success.
        /// </summary>
        [DoNotCaptureVariables]
        private static ExitCodes AddMissingDbs(IProject project, Predicate<SQLDatabase> inclusionPredicate = null, IList<SQLDatabase> notAvailable = null)
        {
            ExitCodes exitCode = ExitCodes.Success;
            SQLServerEx server = DataSourceUtils.GetSQLServer(project);
            foreach (SQLDatabase database in ((SQLServer)server).GetDatabasesEx(true, -1))
            {
                if ((database.Status & SQLDatabaseStatus.Offline) == SQLDatabaseStatus.Offline
                    || (database.Status & SQLDatabaseStatus.Restoring) == SQLDatabaseStatus.Restoring
                    || (database.Status & SQLDatabaseStatus.Recovering) == SQLDatabaseStatus.Recovering
                    || (database.Status & SQLDatabaseStatus.Suspect) == SQLDatabaseStatus.Suspect
                    || (database.Status & SQLDatabaseStatus.Emergency) == SQLDatabaseStatus.Emergency)
                {
                    // The mask keeps only the five flags tested above, so the log names just the
                    // reasons, such as Offline or Restoring.
                    SQLDatabaseStatus unavailableStatus = database.Status & (SQLDatabaseStatus.Offline | SQLDatabaseStatus.Restoring | SQLDatabaseStatus.Recovering | SQLDatabaseStatus.Suspect | SQLDatabaseStatus.Emergency);
                    s_Logger.Info(string.Format("Database {0} is currently not available '{1}'", database.DatabaseName, unavailableStatus));
                    if (notAvailable != null)
                    {
                        notAvailable.Add(database);
                    }
                    exitCode = ExitCodes.DatabaseUnavailable;
                }
                else if (CredentialsOnDatabaseAreOK(project, database))
                {
                    // The GetItem check skips databases the project already holds, so a loaded
                    // project keeps its saved item and gains no duplicate.
                    if (project.GetItem(DataSourceUtils.GetDataSource(server, database)) == null
                        && (inclusionPredicate == null || inclusionPredicate(database)))
                    {
                        project.AddNewProjectItem((SQLServer)server, database.DatabaseName, server.SavePassword);
                    }
                }
                else
                {
                    s_Logger.Info(string.Format("Credentials for database {0} are not OK'", database.DatabaseName));
                    if (notAvailable != null)
                    {
                        notAvailable.Add(database);
                    }
                    exitCode = ExitCodes.DatabaseUnavailable;
                }
            }
            return exitCode;
        }

        /// <summary>
        /// Tries the project's default credentials against one database by opening a connection and
        /// running a small server query. The query result is ignored; only whether it succeeds
        /// matters. A default source that is not a live database gives false, which makes every
        /// database unavailable. Any exception is swallowed and also gives false.
        /// </summary>
        private static bool CredentialsOnDatabaseAreOK(IProject project, SQLDatabase database)
        {
            LiveDatabaseSource dataSource = project.DefaultDataSource as LiveDatabaseSource;
            if (dataSource == null)
            {
                return false;
            }

            bool credentialsOk = false;
            ConnectionProperties connectionProperties;
            // Integrated security passes only the server and database; otherwise the saved login
            // and password are added.
            if (dataSource.IntegratedSecurity)
            {
                connectionProperties = new ConnectionProperties(dataSource.ServerName, database.DatabaseName);
            }
            else
            {
                connectionProperties = new ConnectionProperties(dataSource.ServerName, database.DatabaseName, dataSource.UserName, dataSource.Password);
            }

            try
            {
                using (SqlConnection connection = new SqlConnection(connectionProperties.ConnectionString))
                {
                    connection.Open();
                    using (SqlCommand command = new SqlCommand("SELECT SERVERPROPERTY('Edition')", connection))
                    {
                        command.ExecuteScalar();
                        credentialsOk = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return credentialsOk;
        }
    }
}
