/*
 * Produces an update script from a source schema to a target schema by running the compare tool
 * once and parsing what it leaves behind. GetUpdateFrom creates temporary filter, script and
 * report files plus one scratch folder per side. It builds the arguments from the update-script
 * set and the two schema sources, then collects every output line the runner reports into a list
 * while logging it. ParseCompareOutput then reads the XML report and rewrites its data-source
 * entries, and either prefixes the script with a generated header or replaces it with a no-op
 * comment. It also extracts warnings and changed static-data table names from the collected lines.
 * All temporary objects are disposed when the using block ends, so the reading has to happen
 * inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Domain;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.DLMAutomation.Shared.ProductInfo;
using ZalriLio.DLMAutomation.Shared.Security;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Time;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal class CompareUpdateGenerator : ICompareUpdateGenerator
    {
        private readonly ICompareRunner _compareRunner;
        private readonly ITemporaryFileFactory _temporaryFileFactory;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IZipper _zipper;
        private readonly ILog _log;
        private readonly IClock _clock;
        private readonly IFileSystem _fileSystem;
        private readonly IProductInfoManager _productInfoManager;
        /// <summary>
        /// Matches the body of a bracketed identifier: any character except ], or a doubled ]]
        /// standing for a literal bracket.
        /// </summary>
        private const string EscapedIdentifierPattern = @"((?:[^]]|]])*)";
        /// <summary>
        /// Matches a two-part name such as [dbo].[Orders] or [dbo].[a]]b]; the whole match,
        /// brackets included, becomes the table name reported.
        /// </summary>
        private static readonly Regex ObjectNameRegex = new Regex($@"\[{EscapedIdentifierPattern}]\.\[{EscapedIdentifierPattern}]");

        /// <summary>
        /// The templates below always use CRLF, whatever Environment.NewLine is on the running
        /// platform.
        /// </summary>
        private const string NewLine = "\r\n";
        /// <summary>
        /// {0} is the report time, shown as day/abbreviated month/year and 24-hour time, and {1} is
        /// the product version; the other templates embed this text, and the filter variant also
        /// takes the filter description as {2}.
        /// </summary>
        internal const string GeneratedByZalrilioHeaderFormat = "Generated on {0:dd/MMM/yyyy HH:mm} by Zalrilio DLM Automation v{1}";
        internal const string GeneratedByZalrilioHeaderCommentFormat = "/*" + NewLine + "    " + GeneratedByZalrilioHeaderFormat + NewLine + "*/";
        internal const string NoOpSqlScriptFormat = "/*" + NewLine + "    " + GeneratedByZalrilioHeaderFormat + NewLine +
                                                        "    This script is empty because the Target and Source schemas are identical." + NewLine + "*/";

        internal const string NoOpSqlScriptGivenFilterFormat = "/*" + NewLine + "    " + GeneratedByZalrilioHeaderFormat + NewLine +
                                                        "    This script is empty because the Target and Source schemas are equivalent after applying the {2}." + NewLine + "*/";

        public CompareUpdateGenerator(ICompareRunner compareRunner, ITemporaryFileFactory temporaryFileFactory,
            ITemporaryFolderFactory temporaryFolderFactory, ILog log, IClock clock, IFileSystem fileSystem,
            IProductInfoManager productInfoManager, IZipper zipper)
        {
            Guard.ArgumentNotNull(compareRunner, nameof(compareRunner));
            Guard.ArgumentNotNull(temporaryFileFactory, nameof(temporaryFileFactory));
            Guard.ArgumentNotNull(temporaryFolderFactory, nameof(temporaryFolderFactory));
            Guard.ArgumentNotNull(log, nameof(log));
            Guard.ArgumentNotNull(clock, nameof(clock));
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));
            Guard.ArgumentNotNull(productInfoManager, nameof(productInfoManager));
            Guard.ArgumentNotNull(zipper, nameof(zipper));

            _compareRunner = compareRunner;
            _temporaryFileFactory = temporaryFileFactory;
            _temporaryFolderFactory = temporaryFolderFactory;
            _log = log;
            _clock = clock;
            _fileSystem = fileSystem;
            _productInfoManager = productInfoManager;
            _zipper = zipper;
        }

        public CompareOutput GetUpdateFrom(ISchemaSource sourceSchema, ISchemaSource targetSchema, Filter filter,
            Options options, TransactionIsolationLevel transactionIsolationLevel, bool includeStaticData,
            bool ignoreAdditional, bool ignoreParserErrors)
        {
            // Each temporary object is disposed when the method returns or throws, which happens
            // only after ParseCompareOutput has read the report and script files.
            using (var filterFile = _temporaryFileFactory.CreateFileWithExtension(".scpf", true))
            using (var updateScriptTempFile = _temporaryFileFactory.CreateFileWithExtension(".sql", true))
            using (var reportFile = _temporaryFileFactory.CreateFileWithExtension(".xml", true))
            using (var sourceTempFolder = _temporaryFolderFactory.CreateFolder())
            using (var targetTempFolder = _temporaryFolderFactory.CreateFolder())
            {
                // Without a filter nothing is written and the path stays null, so the argument
                // builder gets null in place of a /filter: argument.
                if (filter != null)
                {
                    filterFile.WriteAllBytes(filter.Value);
                }

                string filterFilePath = filter == null ? null : filterFile.FullPath;

                var compareArgumentsBuilder = CompareArgumentsBuilder.MakeUpdateScript(
                    updateScriptTempFile.FullPath,
                    reportFile.FullPath,
                    filterFilePath,
                    options,
                    transactionIsolationLevel,
                    includeStaticData,
                    ignoreAdditional,
                    ignoreParserErrors);

                // Source arguments are appended before target ones, each with its own scratch
                // folder in case that schema has to be put on disk.
                var sourceArgumentsBuilder = AddToArgumentsBuilder(compareArgumentsBuilder, sourceSchema, ArgumentType.Source, sourceTempFolder);

                var completedArgumentsBuilder = AddToArgumentsBuilder(sourceArgumentsBuilder, targetSchema, ArgumentType.Target, targetTempFolder);

                var arguments = completedArgumentsBuilder.ToGuardedString();

                var compareOutput = new List<string>();
                // Both runner callbacks share this action, so lines from either end up in the same
                // list that warnings and table names are parsed from.
                Action<string> logAction = text =>
                    {
                        _log.Debug(text); // Log all the output messages for debug purposes
                        compareOutput.Add(text);
                    };

                // Taken before the tool runs, so the header, the no-op text and CompareOutput all
                // carry the same time.
                var reportCreationTime = _clock.GetLocalTime();

                var result = _compareRunner.RunCompare(arguments,
                                                                      line => logAction(line),
                                                                      line => logAction(line));
                // The result goes to HandleSQLCompareResult before anything is parsed;
                // AreDatabasesIdentical then decides whether the script file is read at all.
                result.HandleSQLCompareResult(_log);

                return ParseCompareOutput(
                    sourceSchema,
                    targetSchema,
                    filter,
                    includeStaticData,
                    compareOutput,
                    reportFile,
                    reportCreationTime,
                    updateScriptTempFile,
                    result.AreDatabasesIdentical);
            }
        }

        private CompareOutput ParseCompareOutput(ISchemaSource sourceSchema, ISchemaSource targetSchema, Filter filter,
            bool includeStaticData, List<string> compareOutput, ITemporaryFile reportFile,
            DateTimeOffset reportCreationTime, ITemporaryFile updateScriptTempFile, bool areDatabasesIdentical)
        {
            // Table names are only collected when static data was included; ToList materialises
            // them from the complete output list.
            var modifiedStaticDataTableNames = (includeStaticData
                                                   ? GetModifiedStaticDataTableNames(compareOutput)
                                                   : Enumerable.Empty<string>()).ToList();
            // The report is read as UTF-8 and parsed whole; XDocument.Parse throws if the file is
            // empty or not well-formed XML.
            var reportXml = XDocument.Parse(reportFile.ReadText(Encoding.UTF8));
            SetDataSources(reportXml, sourceSchema.Description, targetSchema.Description);

            var updateSql = MakeUpdateSql(filter, reportCreationTime, updateScriptTempFile, areDatabasesIdentical);

            // Not materialised: the regex runs over compareOutput again each time Warnings is
            // enumerated.
            var warnings = ParseWarnings(compareOutput);

            return new CompareOutput(updateSql, reportXml, warnings, reportCreationTime, modifiedStaticDataTableNames);
        }

        private GuardedStringBuilder AddToArgumentsBuilder(GuardedStringBuilder builder, ISchemaSource schemaSource,
            ArgumentType argumentType, ITemporaryFolder tempFolder)
        {
            // Dispatches on the kind of schema source: a database adds connection arguments, an
            // in-memory scripts folder is written into tempFolder, and a scripts folder path is
            // used as it stands. A package file is extracted and then treated as a path, and the
            // last handler passes the visitor to the package's AcceptToProxy.
            var setupArguments = new SchemaSourceVisitor<GuardedStringBuilder>(
                database => AddDatabaseArgumentsToBuilder(builder, argumentType, database),
                scriptsFolder => AddScriptsFolderArgumentsToBuilder(builder, argumentType, scriptsFolder, tempFolder),
                scriptsFolderPath => AddScriptsFolderPathArgumentsToBuilder(builder, argumentType, scriptsFolderPath),
                packageFilePath => AddPackageFilePathArgumentsToBuilder(builder, argumentType, packageFilePath, tempFolder),
                (dbPackage, visitor) => dbPackage.AcceptToProxy(visitor));

            return setupArguments.Visit(schemaSource);
        }

        private GuardedStringBuilder AddPackageFilePathArgumentsToBuilder(GuardedStringBuilder builder, ArgumentType argumentType, PackageFilePath packageFilePath, ITemporaryFolder tempFolder)
        {
            // The package is unzipped into the scratch folder, whose path is then wrapped as a
            // scripts folder path and handled like any other folder path.
            _zipper.ExtractToDirectory(packageFilePath.Path, tempFolder.FullPath);
            var scriptsFolderPath = ScriptsFolderPath.NewScriptsFolderPath(tempFolder.FullPath, _fileSystem);
            return AddScriptsFolderPathArgumentsToBuilder(builder, argumentType, scriptsFolderPath);
        }

        private static GuardedStringBuilder AddScriptsFolderPathArgumentsToBuilder(GuardedStringBuilder builder, ArgumentType argumentType,
            ScriptsFolderPath scriptsFolderPath)
        {
            return ArgumentsBuilder.AppendScriptsFolderArguments(builder, scriptsFolderPath.Path, argumentType);
        }

        private GuardedStringBuilder AddScriptsFolderArgumentsToBuilder(GuardedStringBuilder builder, ArgumentType argumentType,
            ScriptsFolder scriptsFolder, ITemporaryFolder tempFolder)
        {
            // Files are written first because the tool is only given the folder path.
            _fileSystem.WriteFilesToDisk(tempFolder.FullPath, scriptsFolder.Files);
            return ArgumentsBuilder.AppendScriptsFolderArguments(builder, tempFolder.FullPath, argumentType);
        }

        private static GuardedStringBuilder AddDatabaseArgumentsToBuilder(GuardedStringBuilder builder, ArgumentType argumentType,
            DatabaseConnection database)
        {
            return ArgumentsBuilder.AppendDatabaseArguments(builder, database, argumentType);
        }

        private void SetDataSources(XDocument reportXml, SchemaSourceDescription sourceDescription,
            SchemaSourceDescription targetDescription)
        {
            // Datasource id 1 receives the source description and id 2 the target; both elements
            // have to exist, since a missing one hands SetDataSource a null element.
            SetDataSource(reportXml.XPathSelectElement(@"/comparison/datasources/datasource[@id='1']"), sourceDescription);
            SetDataSource(reportXml.XPathSelectElement(@"/comparison/datasources/datasource[@id='2']"), targetDescription);
        }

        private void SetDataSource(XElement datasourceElement, SchemaSourceDescription description)
        {
            var database = description.GetShortName();

            string source;
            string server;
            // Databases are marked live with their own server; scripts folders, package files and
            // packages are all marked folder with the fixed server text Scripts; any other type
            // throws before the element is touched.
            switch (description.Type)
            {
                case SchemaSourceType.Database:
                    source = "live";
                    server = description.Server;
                    break;
                case SchemaSourceType.ScriptsFolder:
                case SchemaSourceType.PackageFile:
                case SchemaSourceType.Package:
                    source = "folder";
                    server = @"Scripts";
                    break;
                default:
                    throw new NotSupportedException("Unhandled description type: " + description.Type);
            }
            // SetElementValue replaces an existing server or database child, or adds one if it is
            // absent.
            datasourceElement.SetAttributeValue("type", source);
            datasourceElement.SetElementValue("server", server);
            datasourceElement.SetElementValue("database", database);
        }

        private string MakeUpdateSql(Filter filter, DateTimeOffset reportCreationTime, ITemporaryFile updateScriptTempFile, bool areDatabasesIdentical)
        {
            var version = _productInfoManager.CurrentVersion;

            string updateSql;
            // When the tool reports identical schemas, the script file is not read; the result is
            // a comment-only script that names the filter description if a filter was used.
            if (areDatabasesIdentical)
            {
                updateSql = filter == null
                                ? String.Format(NoOpSqlScriptFormat, reportCreationTime, version)
                                : String.Format(NoOpSqlScriptGivenFilterFormat, reportCreationTime, version, filter.Description);
            }
            else
            {
                var contents = updateScriptTempFile.ReadText(Encoding.UTF8);
                updateSql = String.Format(GeneratedByZalrilioHeaderCommentFormat, reportCreationTime, version) + Environment.NewLine +
                            Environment.NewLine + contents;
            }

            return updateSql;
        }

        private static IEnumerable<string> GetModifiedStaticDataTableNames(IEnumerable<string> compareOutput)
        {
            // Keeps lines containing Table data whose trimmed end is not ==, takes the first
            // bracketed two-part name on each, drops lines without one and removes duplicate
            // names.
            return compareOutput.Where(line => line.Contains("Table data") && !line.TrimEnd().EndsWith("=="))
                                .Select(line => ObjectNameRegex.Match(line)).Where(match => match.Success)
                                .Select(match => match.Captures[0].Value).Distinct();
        }

        private static IEnumerable<Warning> ParseWarnings(IEnumerable<string> compareOutput)
        {
            // Only whole lines of the form Warning: (Severity) details match, with a 3 to 7 letter
            // severity; for Warning: (High) Column dropped the severity is High and the details
            // are Column dropped, both trimmed.
            var warningRegex = new Regex(@"^Warning: \((?<severity>[a-zA-Z]{3,7})\) (?<details>.*)$");
            return compareOutput.Select(line => warningRegex.Match(line))
                .Where(match => match.Success)
                .Select(match => new Warning(match.Groups["severity"].Value.Trim().ToWarningSeverity(), match.Groups["details"].Value.Trim()));
        }
    }
}
