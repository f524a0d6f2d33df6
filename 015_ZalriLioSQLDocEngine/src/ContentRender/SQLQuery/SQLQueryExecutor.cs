/*
 * Reads descriptive metadata from a live SQL Server for documentation: server properties and
 * settings, database options, files, encryption, sizes, row counts, trusted assemblies and object
 * creation dates. Every query opens its own connection, built from the project's default data
 * source after casting it to LiveDatabaseSource. Most methods first call GetVersion or check
 * project.IsAzure, and then choose a version-specific query or skip the query altogether. Results
 * are mostly string dictionaries keyed by column alias or Prop.InternalName, and Merge joins them.
 * Some readers log and swallow exceptions and return empty or partial results, while others let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.Shared.SQL.Server;

namespace ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery
{
    /// <summary>
    /// Holds no state apart from the static logger, so nothing is cached between calls. Each call
    /// reconnects, and each GetVersion call builds a new SQLServer object.
    /// </summary>
    internal class SQLQueryExecutor : ISQLQueryExecutor
    {
        /// <summary>
        /// Ignored exceptions are logged at Info level; failures while reading encryption
        /// properties are logged at Warn level.
        /// </summary>
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(nameof(SQLQueryExecutor));
        /// <summary>
        /// Major version numbers compared with SQLServerVersion.Major to choose between catalog
        /// views and legacy system tables, and to add columns that exist only on newer servers.
        /// </summary>
        private const int SQL_SERVER_2000 = 8;
        private const int SQL_SERVER_2005 = 9;
        private const int SQL_SERVER_2008 = 10;
        private const int SQL_SERVER_2012 = 11;
        private const int SQL_SERVER_2014 = 12;
        private const int SQL_SERVER_2016 = 13;
        private const int SQL_SERVER_2017 = 14;

        /// <summary>
        /// The key must be in the bracketed form that GetCreationDates builds, such as
        /// "[dbo].[Orders]"; "dbo.Orders" never matches. Tables are checked before views, and each
        /// lookup fetches the whole list for the database.
        /// </summary>
        public TableInfo GetViewTableInformation(IProject project, string databaseName, string fullyQualifiedObjectName)
        {
            var crd = GetCreationTableDates(project, databaseName);
            if (crd.ContainsKey(fullyQualifiedObjectName))
                return crd[fullyQualifiedObjectName];

            // The views query runs only when the name was not found among the tables.
            var cvd = GetCreationViewDates(project, databaseName);
            if (cvd.ContainsKey(fullyQualifiedObjectName))
                return cvd[fullyQualifiedObjectName];
            
            // Null means neither list had the name, or both lookups failed and were logged,
            // because GetCreationDates returns what it gathered instead of throwing.
            return null;
        }

        /// <summary>
        /// Doubles every closing bracket before wrapping the identifier, so "a]b" becomes "[a]]b]".
        /// RunDatabaseProperties uses it to splice a database name into a three-part name, which
        /// T-SQL cannot take as a parameter.
        /// </summary>
        private static string EncloseInSquareBrackets(string id)
        {
            return string.Format("[{0}]", id.Replace("]", "]]"));
        }

        private static SqlParameter CreateParameter(string name, string value)
        {
            // A SqlParameter whose Value is null is treated as not supplied. Mapping null to
            // DBNull.Value sends SQL NULL instead, so a null ownerName reaches the query as
            // @ownerName = NULL.
            return new SqlParameter(name, (object)value ?? DBNull.Value);
        }

        /// <summary>
        /// Checks if we are running AZURE.
        /// </summary>
        public bool IsAzure(IProject project)
        {
            // Runs on its own connection instead of reading project.IsAzure, so it can be used to
            // find out the value of that flag.
            bool isAzure = false;
            using (var connection = new SqlConnection(((LiveDatabaseSource)project.DefaultDataSource).ToConnectionString()))
            {
                connection.Open();

                using (var command = new SqlCommand("SELECT SERVERPROPERTY('Edition')", connection))
                {
                    // Compares the Edition text in lower case, so any edition string that contains
                    // "Azure" in any casing counts.
                    isAzure = command.ExecuteScalar().ToString().ToLower().Contains("azure");
                }
            }
            return isAzure;
        }

        public Dictionary<string, string> GetBasicServerProperties(IProject project)
        {
            // On Azure only the edition entry is returned, because the query below calls master
            // extended procedures and reads the registry.
            if (project.IsAzure)
            {
                return new Dictionary<string, string>
                {
                    {  "edition", "SQL Azure" }
                };
            }

            // xp_msver output goes into a temp table so that single values can be picked by Name
            // in subselects. The install path is read from the registry, and the one result row
            // has an alias per property, and those aliases become the dictionary keys.
            const string querySql = @"
create table #SVer(ID int,  Name  sysname, Internal_Value int, Value nvarchar(512))
insert #SVer exec master.dbo.xp_msver

declare @SmoRoot nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\Setup', N'SQLPath', @SmoRoot OUTPUT

SELECT
(select Value from #SVer where Name = N'ProductName') AS [product],
SERVERPROPERTY(N'ProductVersion') AS [versionstring],
(select Value from #SVer where Name = N'Language') AS [language],
(select Value from #SVer where Name = N'Platform') AS [platform],
CAST(SERVERPROPERTY(N'Edition') AS sysname) AS [edition],
(select Internal_Value from #SVer where Name = N'ProcessorCount') AS [processors],
(select Value from #SVer where Name = N'WindowsVersion') AS [osversion],
(select Internal_Value from #SVer where Name = N'PhysicalMemory') AS [physicalmemory],
CAST(SERVERPROPERTY('IsClustered') AS bit) AS [isclustered],
@SmoRoot AS [rootdirectory],
convert(sysname, serverproperty(N'collation')) AS [collation]

drop table #SVer";

            // Only the first row is read; the final drop statement returns no result set.
            return RunBasicPropertiesQuery(project, querySql);
        }

        public Dictionary<string, string> GetBasicServerSettings(IProject project)
        {
            // The registry reads and sys.configurations lookups below are not attempted on Azure,
            // so the result is empty there.
            if (project.IsAzure)
            {
                return new Dictionary<string, string>();
            }

            // On LocalDB the backup path falls back to the instance default data path; otherwise
            // it is read from the registry. isnull(..., 0) makes a NULL IsLocalDB property count
            // as not LocalDB.
            const string qPgenBasicServerSettingsServerBrief = @"
declare @BackupDirectory nvarchar(512)
if 1=isnull(cast(SERVERPROPERTY('IsLocalDB') as bit), 0)
    select @BackupDirectory=cast(SERVERPROPERTY('instancedefaultdatapath') as nvarchar(512))
else
    exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\MSSQLServer\MSSQLServer', N'BackupDirectory', @BackupDirectory OUTPUT

SELECT
SERVERPROPERTY('instancedefaultdatapath') AS [datapath],
@BackupDirectory AS [backuppath],
SERVERPROPERTY('instancedefaultlogpath') AS [logpath]";

            var basicServerSettings = RunBasicPropertiesQuery(project, qPgenBasicServerSettingsServerBrief);

            // Keys must match sys.configurations names exactly, because RunSysConfigurationsQuery
            // looks up each returned name in this map.
            var additionalSettings = RunSysConfigurationsQuery(project,
                    new Dictionary<string, Prop>
                    {
                        {"recovery interval (min)", Prop.RecoveryInterval},
                        {"fill factor (%)", Prop.DefaultIndexFillFactor},
                        {"media retention", Prop.BackupMediaRetention},
                        {"backup compression default", Prop.CompressBackup}
                    }
                );

            // The aliases datapath, backuppath and logpath must not equal any of these Prop
            // internal names, or Merge throws.
            return Merge(basicServerSettings, additionalSettings);
        }

        public Dictionary<string, string> GetAdvancedServerSettings(IProject project)
        {
            if (project.IsAzure)
            {
                return new Dictionary<string, string>();
            }

            // Full-text upgrade option, returned under the key fulltextupgradeoption.
            string qPgenBasicServerSettingsServerAdvanced = @"SELECT FULLTEXTSERVICEPROPERTY('UpgradeOption') AS [fulltextupgradeoption]";
            var basicSettings = RunBasicPropertiesQuery(project, qPgenBasicServerSettingsServerAdvanced);

            var additionalSettings = RunSysConfigurationsQuery(
                    project,
                    new Dictionary<string, Prop>
                    {
                        {"enable contained database", Prop.EnableContainedDatabase},
                        {"filestream access level", Prop.FilestreamAccessLevel},
                        {"server trigger recursion", Prop.AllowTriggersToFireOthers},
                        {"blocked process threshold (s)", Prop.BlockedProcessThreshold},
                        {"cursor threshold", Prop.CursorThreshold},
                        {"default full-text language", Prop.DefaultFulltextLanguageLcid},
                        {"default language", Prop.DefaultLanguage},
                        {"max text repl size (B)", Prop.MaxTextReplicationSize},
                        {"optimize for ad hoc workloads", Prop.OptimizeForAdHoc},
                        {"scan for startup procs", Prop.ScanForStartupProcs},
                        {"two digit year cutoff", Prop.TwoDigitYearCutoff},
                        {"network packet size (B)", Prop.NetworkPacketSize},
                        {"remote login timeout (s)", Prop.RemoteLoginTimeout},
                        {"max degree of parallelism", Prop.MaxDegreeOfParallelism},
                        {"cost threshold for parallelism", Prop.ParallelismCostThreshold},
                        {"nested triggers", Prop.NestedTriggersEnabled},
                        {"transform noise words", Prop.TransformNoiseWords},
                        {"locks", Prop.Locks},
                        {"clr enabled", Prop.ClrEnabled},
                        {"clr strict security", Prop.ClrStrictSecurity},
                        {"min server memory (MB)", Prop.MinServerMemory},
                        {"max server memory (MB)", Prop.MaxServerMemory}
                    }
                );

            // sys.configurations holds the default language as a numeric langid, so that value is
            // replaced by the language alias.
            var propName = Prop.DefaultLanguage.InternalName;
            if (additionalSettings.ContainsKey(propName))
            {
                var langNamesById = GetLanguageNames(project);
                // Int32.Parse throws if the stored value is not numeric, and the indexer throws
                // KeyNotFoundException if syslanguages has no row for that id. For example, "0"
                // becomes whatever alias syslanguages lists for langid 0.
                var id = Int32.Parse(additionalSettings[propName]);
                additionalSettings[propName] = langNamesById[id];
            }

            return Merge(basicSettings, additionalSettings);
        }

        public IEnumerable<TrustedAssembly> GetTrustedAssemblies(IProject project)
        {
            var trustedAssemblies = new List<TrustedAssembly>();

            // Because of short-circuit evaluation, GetVersion is called only off Azure;
            // sys.trusted_assemblies is queried only from the 2017 major version upward, and
            // otherwise the list stays empty.
            if (!project.IsAzure && GetVersion(project).Major >= SQL_SERVER_2017)
            {
                const string sql = @"SELECT hash, description, create_date, created_by FROM sys.trusted_assemblies";
                using (var connection = OpenConnection(project))
                using (var reader = ExecuteQuery(connection, sql))
                {
                    while (reader.Read())
                    {
                        // GetString throws if created_by is NULL. A NULL description is read as an empty string.
                        var thisAssembly = new TrustedAssembly(reader.GetSqlBytes(0).Value,
                                reader.IsDBNull(1) ? "" : reader.GetString(1),
                                reader.GetDateTime(2),
                                reader.GetString(3));
                        trustedAssemblies.Add(thisAssembly);
                    }
                }
            }

            return trustedAssemblies;
        }

        private static T GetValueOrDefault<T>(SqlDataReader reader, string columnName, T @default)
        {
            return IsDBNull(reader, columnName) ? @default : (T) reader[columnName];
        }

        private static bool IsDBNull(SqlDataReader reader, string columnName)
        {
            return reader.IsDBNull(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// The version is fetched once here for the file query; the other helpers fetch it again
        /// themselves.
        /// </summary>
        public DatabaseInfo GetDatabaseInfo(IProject project, string databaseName)
        {
            var serverVersion = GetVersion(project);
            var dbFileInfo = GetDatabaseFileInfo(project, databaseName, serverVersion);
            var generalProperties = GetDatabaseGeneralProperties(project, databaseName);
            var options = GetDatabaseOptions(project, databaseName);

            return new DatabaseInfo(dbFileInfo, generalProperties, options);
        }

        /// <summary>
        /// Returns the count as text from ExecuteSimpleQuery, or null when no row comes back or the
        /// query fails. The default query uses sysindexes, where indid &lt; 2 selects the heap or
        /// clustered index row that carries the table's row count.
        /// </summary>
        public string GetTableRowCount(IProject project, string databaseName, string tableName, string ownerName)
        {
            var serverVersion = GetVersion(project);
            var sqlStat =
                    @"SELECT i.rowcnt
FROM sysindexes AS i
 INNER JOIN sysobjects AS o
  ON i.id = o.id
 INNER JOIN sysusers AS u
  ON o.uid = u.uid
WHERE i.indid < 2
 AND o.NAME = @tableName
 AND u.name = @ownerName
";

            // With a null version the legacy sysindexes query is kept. From 2005 on, row_count is
            // summed over every partition of the heap or clustered index.
            if ((serverVersion != null) && (serverVersion.Major >= SQL_SERVER_2005))
            {
                // With no owner, tableName must be a two-part name. PARSENAME splits "dbo.Orders"
                // into Orders (part 1) and dbo (part 2); the @ownerName parameter is still sent
                // but not used.
                if (ownerName == null)
                {
                    sqlStat =
                            @"SELECT SUM(ddps.row_count)
FROM sys.indexes AS i
 INNER JOIN sys.objects AS o
  ON i.OBJECT_ID = o.OBJECT_ID
 INNER JOIN sys.dm_db_partition_stats AS ddps
  ON i.OBJECT_ID = ddps.OBJECT_ID AND i.index_id = ddps.index_id
 INNER JOIN sys.schemas AS s
  ON o.schema_id = s.schema_id
WHERE i.index_id < 2
 AND o.NAME = PARSENAME(@tableName,1)
 AND s.name = PARSENAME(@tableName,2)
";
                }
                else
                {
                    sqlStat =
                            @"SELECT SUM(ddps.row_count)
FROM sys.indexes AS i
 INNER JOIN sys.objects AS o
  ON i.OBJECT_ID = o.OBJECT_ID
 INNER JOIN sys.dm_db_partition_stats AS ddps
  ON i.OBJECT_ID = ddps.OBJECT_ID AND i.index_id = ddps.index_id
 INNER JOIN sys.schemas AS s
  ON o.schema_id = s.schema_id
WHERE i.index_id < 2
 AND o.NAME = @tableName
 AND s.name = @ownerName
";
                }
            }

            using (var connection = OpenConnection(project, databaseName))
            {
                // Both parameters are always added, even when the chosen query does not refer to
                // @ownerName.
                return ExecuteSimpleQuery(connection, sqlStat,
                    CreateParameter("@tableName", tableName),
                    CreateParameter("@ownerName", ownerName));
            }
        }

        private Dictionary<string, TableInfo> GetCreationTableDates(IProject project, string databaseName)
        {
            // The 'U' type code is used only by the SQL Server 2000 query in GetCreationDates.
            return GetCreationDates(project, databaseName, "sys.tables", 'U');
        }

        private Dictionary<string, TableInfo> GetCreationViewDates(IProject project, string databaseName)
        {
            return GetCreationDates(project, databaseName, "sys.views", 'V');
        }

        /// <summary>
        /// From 2005 on it reads schema, name, create_date and modify_date from the given catalog
        /// view, whose name is concatenated into the SQL. On 2000 it reads sysobjects joined to
        /// sysusers, filtered by type code, and leaves Modify unset.
        /// </summary>
        private Dictionary<string, TableInfo> GetCreationDates(IProject project, string databaseName, string syscollection, char objectType)
        {
            var crd = new Dictionary<string, TableInfo>();
            // Column order matters: the reader below takes owner, name, created date and modified
            // date by position 0 to 3.
            var sql = "select SCHEMA_NAME(schema_id), name,create_date, modify_date from " + syscollection;

            var useModifyDate = true;
            var serverVersion = GetVersion(project);
            if ((serverVersion != null) && (serverVersion.Major == SQL_SERVER_2000))
            {
                sql = string.Format(
                    @"select sysusers.name,sysobjects.name, crdate, refdate
from sysobjects,sysusers
where sysusers.uid = sysobjects.uid and type = '{0}' and sysobjects.status > 0
order by sysobjects.name", objectType);
                // The 2000 query's fourth column is not used, so Modify keeps its default value.
                useModifyDate = false;
            }
            try
            {
                using (var connection = OpenConnection(project, databaseName))
                using (var reader = ExecuteQuery(connection, sql))
                {
                    while (reader.Read())
                    {
                        var tableInfo = new TableInfo();
                        string dbOwner = reader.GetSqlString(0).ToString();
                        string tableName = reader.GetSqlString(1).ToString();
                        tableInfo.Create = reader.GetSqlDateTime(2).Value;

                        if (useModifyDate)
                            tableInfo.Modify = reader.GetSqlDateTime(3).Value;

                        // Keys are "[owner].[name]", the format GetViewTableInformation expects.
                        // Add throws on a duplicate key, and the catch below then ends the loop.
                        crd.Add($"[{dbOwner}].[{tableName}]", tableInfo);
                    }
                    reader.Close();
                }
            }
            catch (Exception x)
            {
                // Any failure, including connect errors, is logged and swallowed, and the rows
                // read so far are returned.
                s_Log.Info("Ignored Exception in GetCreationTableDates", x);
            }
            return crd;
        }

        /// <summary>
        /// Maps langid to alias. The legacy master table is used on 2000 and sys.syslanguages on
        /// later versions.
        /// </summary>
        private Dictionary<int, string> GetLanguageNames(IProject project)
        {
            string sql;
            if (GetVersion(project).Major == SQL_SERVER_2000)
                sql = "SELECT langid, alias FROM master.dbo.syslanguages";
            else
                sql = "SELECT langid, alias FROM sys.syslanguages";

            var names = new Dictionary<int, string>();
            using (var connection = OpenConnection(project))
            using (var reader = ExecuteQuery(connection, sql))
            {
                while (reader.Read())
                    names[reader.GetInt16(0)] = reader.GetString(1);
            }
            return names;
        }

        [DoNotCaptureVariables]
        private SqlDataReader ExecuteQuery(SqlConnection connection, string query, params SqlParameter[] parameters)
        {
            using (var command = new SqlCommand(query, connection))
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteReader();
            }
        }

        /// <summary>
        /// Joins every column of the first row with "|": values 42 and "x" give "42|x". A column
        /// whose GetValue throws adds nothing, but its separator is kept.
        /// </summary>
        private string ExecuteSimpleQuery(SqlConnection connection, string query, params SqlParameter[] parameters)
        {
            string sRet = null;
            try
            {
                using (SqlDataReader sqlReader = ExecuteQuery(connection, query, parameters))
                {
                    // With no rows nothing is appended, so the method returns null.
                    if (sqlReader.HasRows && sqlReader.Read())
                    {
                        for (var i = 0; i < sqlReader.FieldCount; i++)
                        {
                            object obj = null;
                            try
                            {
                                obj = sqlReader.GetValue(i);
                            }
                            catch (Exception exi)
                            {
                                s_Log.Info("Ignored Exception in ExecuteSimpleQuery inner", exi);
                            }

                            if (i > 0)
                                sRet += "|";

                            if (obj != null)
                                sRet += obj.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection, syntax and permission errors all end up here and also give null, so
                // a null result cannot tell failure apart from no data.
                s_Log.Info("Ignored Exception in ExecuteSimpleQuery outer", ex);
            }
            return sRet;
        }

        /// <summary>
        /// Builds a version-dependent column list over master.sys.databases for one database. Empty
        /// values are then filled from the server's advanced settings when a key of the same name
        /// exists there.
        /// </summary>
        private Dictionary<string, string> GetDatabaseOptions(IProject project, string databaseName)
        {
            var serverVersion = GetVersion(project);

            // SQL Server 2000 has no sys.databases, so no options are returned.
            if (serverVersion.Major == SQL_SERVER_2000)
                return new Dictionary<string, string>();

            bool azure = project.IsAzure;

            // The list ends without a trailing comma, and every later fragment starts with ", ",
            // so fragments can be appended in any combination.
            const string commonQuery = @"
SELECT
--sdb.database_id ,
--sdb.source_database_id ,
source_sdb.name AS sourcedatabasename,
--sdb.owner_sid ,
sdb.compatibility_level AS compatibilitylevel,
sdb.collation_name AS databasecollation,
--sdb.user_access ,
sdb.user_access_desc AS restrictaccess,
sdb.is_read_only AS isreadonly,
sdb.is_auto_close_on AS autoclose,
sdb.is_auto_shrink_on AS autoshrink,
--sdb.state ,
sdb.state_desc AS databasestatus,
sdb.is_in_standby AS instandby,
sdb.is_cleanly_shutdown AS cleanlyshutdown,
sdb.is_supplemental_logging_enabled AS supplementalloggingenabled,
--sdb.snapshot_isolation_state ,
sdb.snapshot_isolation_state_desc AS snapshotisolationstate,
sdb.is_read_committed_snapshot_on AS readcommittedsnapshoton,
--sdb.recovery_model ,
sdb.recovery_model_desc AS recoverymodel,
--sdb.page_verify_option ,
sdb.page_verify_option_desc AS pageverifyoption,
sdb.is_auto_create_stats_on AS autocreatestatistics,
sdb.is_auto_update_stats_on AS autoupdatestatistics,
sdb.is_auto_update_stats_async_on AS autoupdatestatisticsasynchronously,
sdb.is_ansi_null_default_on AS ansinulldefault,
sdb.is_ansi_nulls_on AS ansinullenabled,
sdb.is_ansi_padding_on AS ansipaddingenabled,
sdb.is_ansi_warnings_on AS ansiwarningsenabled,
sdb.is_arithabort_on AS arithmeticabortenabled,
sdb.is_concat_null_yields_null_on AS nullconcat,
sdb.is_numeric_roundabort_on AS numericroundabortenabled,
sdb.is_quoted_identifier_on AS quotedidentifieron,
sdb.is_recursive_triggers_on AS recursivetriggersenabled,
sdb.is_cursor_close_on_commit_on AS closecursorsoncommit,
sdb.is_local_cursor_default AS localcursorsbydefault,
sdb.is_fulltext_enabled AS fulltextenabled,
sdb.is_trustworthy_on AS trustworthy,
sdb.is_db_chaining_on AS databasechaining,
sdb.is_parameterization_forced AS forcedparameterization,
sdb.is_master_key_encrypted_by_server AS masterkeyencrypted,
sdb.is_published AS published,
sdb.is_subscribed AS subscribed,
sdb.is_merge_published AS mergepublished,
sdb.is_distributor AS distributor,
sdb.is_sync_with_backup AS syncwithbackup,
sdb.service_broker_guid AS servicebrokerguid,
sdb.is_broker_enabled AS brokerenabled,
--sdb.log_reuse_wait ,
sdb.log_reuse_wait_desc AS logreusewait,
sdb.is_date_correlation_on AS datecorrelation
";

            var query = commonQuery;

            // 2008 onwards
            if (serverVersion.Major >= SQL_SERVER_2008)
            {
                // These columns exist in sys.databases only from the 2008 major version onward.
                query += @", sdb.is_cdc_enabled AS cdcenabled,
sdb.is_encrypted AS encrypted,
sdb.is_honor_broker_priority_on AS honorbrokerpriority";
            }

            // 2012 onwards
            if (serverVersion.Major >= SQL_SERVER_2012)
            {
                // Columns added from the 2012 major version, including containment and the
                // database-level language and trigger settings.
                query += @", sdb.replica_id AS replicaid,
sdb.group_database_id AS groupdatabaseid,
sdb.default_language_lcid AS defaultlanguagelcid,
sdb.default_language_name AS defaultlanguage,
sdb.default_fulltext_language_lcid AS defaultfulltextlanguagelcid,
sdb.default_fulltext_language_name AS defaultfulltextlanguage,
sdb.is_nested_triggers_on AS nestedtriggersenabled,
sdb.is_transform_noise_words_on AS transformnoisewords,
sdb.two_digit_year_cutoff AS twodigityearcutoff,
--sdb.containment ,
sdb.containment_desc AS containment,
sdb.target_recovery_time_in_seconds AS targetrecoverytime";
            }

            // The owner column and its join to syslogins are left out on Azure. The " " branches
            // keep the tokens separated so that the FROM and WHERE clauses still parse.
            var fullQuery = query + (!azure
                    ? ", logins.name AS databaseowner "
                    : " ") +
                         @"FROM master.sys.databases sdb
LEFT OUTER JOIN master.sys.databases source_sdb ON source_sdb.database_id = sdb.source_database_id"
                         +
                         (!azure
                             ? " LEFT OUTER JOIN master.sys.syslogins logins ON logins.SID = sdb.owner_sid "
                             : " ")
                         +
                         @"WHERE sdb.name = @databaseName";

            // RunBasicPropertiesQuery reads the first row without checking that one exists, so
            // databaseName must match a row in sys.databases.
            var prop = RunBasicPropertiesQuery(project, fullQuery, CreateParameter("@databaseName", databaseName));

            // Returns an empty dictionary on Azure, so no values are filled there.
            var advancedProps = GetAdvancedServerSettings(project);

            // merge properties, preferring database props over server props
            foreach (var kvp in prop.ToList())
            {
                if (string.IsNullOrWhiteSpace(kvp.Value) && advancedProps.ContainsKey(kvp.Key))
                    prop[kvp.Key] = advancedProps[kvp.Key];
            }

            return prop;
        }

        /// <summary>
        /// Joins creation and backup data, encryption data and, off Azure, sp_spaceused sizes.
        /// Their keys must not overlap, or Merge throws.
        /// </summary>
        private Dictionary<string, string> GetDatabaseGeneralProperties(IProject project, string databaseName)
        {
            var general = RunDatabaseProperties(project, databaseName);
            var encryption = GetEncryptionProperties(project, databaseName);
            if (project.IsAzure)
                return Merge(general, encryption);
            var diskSizes = GetDatabaseDiskSizes(project, databaseName);
            return Merge(general, encryption, diskSizes);
        }

        /// <summary>
        /// Returns an empty dictionary on Azure as well, and on any read failure after logging a
        /// warning.
        /// </summary>
        private Dictionary<string, string> GetEncryptionProperties(IProject project, string databaseName)
        {
            var serverVersion = GetVersion(project);

            //  If SQL Server 2000 or SQL Server 2005 then we can't encrypt a database, so return empty list
            if (serverVersion.Major <= SQL_SERVER_2005 || project.IsAzure)
                return new Dictionary<string, string>();

            // The LEFT JOIN still returns the database row when it has no encryption key. The NULL
            // algorithm and length then become "NONE" and 0, which map to "None".
            const string sql = @"
SELECT
d.is_encrypted AS isencrypted,
dec.key_algorithm AS keyalgorithm,
dec.key_length AS keylength
FROM sys.databases d
LEFT JOIN sys.dm_database_encryption_keys dec ON dec.database_id = d.database_id
WHERE d.name = @databaseName
";
            var props = new Dictionary<string, string>();
            try
            {
                using (var connection = OpenConnection(project, databaseName))
                using (var reader = ExecuteQuery(connection, sql, CreateParameter("@databaseName", databaseName)))
                {
                    if (reader.Read())
                    {
                        // is_encrypted is a bit column, so it unboxes to bool.
                        bool isEncrypted = (bool)reader["isencrypted"];
                        string encryptionAlgorithm = GetValueOrDefault(reader, "keyalgorithm", "NONE");
                        int encryptionKeyLength = GetValueOrDefault(reader, "keylength", 0);
                        props[Prop.DatabaseEncryptionEnabled.InternalName] = isEncrypted.ToString();
                        props[Prop.DatabaseEncryptionAlgorithm.InternalName] = GetEncryptionAlgorithm(encryptionAlgorithm, encryptionKeyLength);
                    }
                }
            }
            catch (Exception ex)
            {
                s_Log.Warn("Failed to read encryption properties from database", ex);
            }
            return props;
        }

        /// <summary>
        /// Matches the algorithm names case-sensitively: ("AES", 256) gives "AES-256",
        /// ("TRIPLE_DES_3KEY", any) gives "Triple DES", and any other name gives "UNKNOWN".
        /// </summary>
        private string GetEncryptionAlgorithm(string algorithm, int keyLength)
        {
            switch (algorithm)
            {
                case "NONE":
                    return "None";
                case "AES":
                    return "AES-" + keyLength;
                case "TRIPLE_DES_3KEY":
                    return "Triple DES";
            }
            return "UNKNOWN";
        }

        /// <summary>
        /// Chooses one of three batches. On Azure it reads only the creation date. On 2000 and on
        /// later versions it also reads the last full and log backup dates, formatted in style 101
        /// or shown as '-' when there are none; later versions also count the login-mapped users in
        /// the target database.
        /// </summary>
        private Dictionary<string, string> RunDatabaseProperties(IProject project, string databaseName)
        {
            var serverVersion = GetVersion(project);
            // In the 2000 batch, backups are matched on backupset.name; later versions match on
            // database_name. The later-version batch is built with string.Format, so any literal
            // brace in it would need doubling.
            string statement;

            if(project.IsAzure)
                statement = @"
SELECT crdate as creationdate
FROM sys.sysdatabases sdb
WHERE sdb.name = @databaseName
";
            else if (serverVersion.Major == SQL_SERVER_2000)
                statement = @"
DECLARE @lastBackupTime VARCHAR(12)
DECLARE @lastLogBackupTime VARCHAR(12)
DECLARE @creationDate VARCHAR(12)

SELECT
@creationDate = crdate
FROM sysdatabases sdb
WHERE sdb.name = @databaseName

SELECT
@lastLogBackupTime = COALESCE(CONVERT(VARCHAR(12), MAX(bus.backup_finish_date), 101),'-')
FROM msdb.dbo.backupset bus
WHERE bus.name = @databaseName AND bus.type = 'L'

SELECT
@lastBackupTime = COALESCE(CONVERT(VARCHAR(12), MAX(bus.backup_finish_date), 101),'-')
FROM msdb.dbo.backupset bus
WHERE bus.name = @databaseName

SELECT
@lastBackupTime AS lastbackuptime,
@lastLogBackupTime AS lastlogbackuptime,
@creationDate AS creationdate";
            else
                statement = string.Format(@"
DECLARE @lastBackupTime VARCHAR(12)
DECLARE @lastLogBackupTime VARCHAR(12)
DECLARE @creationDate VARCHAR(12)
DECLARE @numUsers INT

SELECT
@creationDate = crdate
FROM sys.sysdatabases sdb
WHERE sdb.name = @databaseName

SELECT
@lastLogBackupTime = COALESCE(CONVERT(VARCHAR(12), MAX(bus.backup_finish_date), 101),'-')
FROM sys.sysdatabases sdb
LEFT OUTER JOIN msdb.dbo.backupset bus ON bus.database_name = sdb.name
WHERE sdb.name = @databaseName AND bus.type = 'L'

SELECT
@lastBackupTime = COALESCE(CONVERT(VARCHAR(12), MAX(bus.backup_finish_date), 101),'-')
FROM sys.sysdatabases sdb
LEFT OUTER JOIN msdb.dbo.backupset bus ON bus.database_name = sdb.name
WHERE sdb.name = @databaseName

SELECT @numUsers = COUNT(*) FROM {0}.sys.sysusers WHERE isLogin = 1


SELECT
@lastBackupTime AS lastbackuptime,
@lastLogBackupTime AS lastlogbackuptime,
@creationDate AS creationdate,
@numUsers AS databaseusers", EncloseInSquareBrackets(databaseName));

            // The connection goes to the data source's default database; the target database is
            // chosen only through @databaseName and the bracketed name.
            return RunBasicPropertiesQuery(project, statement, CreateParameter("@databaseName", databaseName));
        }

        /// <summary>
        /// sp_spaceused with no arguments reports on the connected database, so the connection is
        /// opened on databaseName. Only the first row of its first result set is read, and sizes
        /// are kept as returned text, including the unit.
        /// </summary>
        private static Dictionary<string, string> GetDatabaseDiskSizes(IProject project, string databaseName)
        {
            const string sql = "sp_spaceused";
            using (var connection = OpenConnection(project, databaseName))
            using (var command = new SqlCommand(sql, connection))
            {
                var reader = command.ExecuteReader();
                reader.Read();
                return new Dictionary<string, string>
                    {
                        { "databasesize", reader["database_size"].ToString() }, {"databaseunallocated", reader["unallocated space"].ToString()}
                    };
            }
        }

        /// <summary>
        /// The default query finds the database's files in sys.master_files by name and left-joins
        /// sys.sysfiles and sys.sysfilegroups, which describe the connected database, to get the
        /// filegroup. Log files therefore get an empty group name.
        /// </summary>
        private List<DatabaseFileInfo> GetDatabaseFileInfo(IProject project, string databaseName, SQLServerVersion serverVersion)
        {
            var dbFileInfos = new List<DatabaseFileInfo>();
            try
            {
                var fileInfoQuery =
                    @"SELECT groupname, sys.master_files.name,sys.master_files.physical_name, sys.master_files.size,
LOWER(sys.master_files.type_desc) AS type_desc, sys.master_files.max_size, sys.master_files.growth, sys.master_files.is_percent_growth
FROM sys.master_files
JOIN sys.databases 	ON (sys.databases.database_id = sys.master_files.database_id )
LEFT OUTER JOIN sys.sysfiles 	ON (sys.sysfiles.fileid = sys.master_files.file_id )
LEFT OUTER JOIN sys.sysfilegroups 	ON (sys.sysfiles.groupid = sys.sysfilegroups.groupid)
WHERE  sys.databases.name=@databaseName";

                if (serverVersion != null && serverVersion.Major == SQL_SERVER_2000)
                {
                    // The 2000 query reads sysfiles of the connected database directly. A file
                    // counts as 'log' when it has no filegroup, and percent growth is taken from a
                    // status flag.
                    fileInfoQuery = @"SELECT groupname, sysfiles.name,sysfiles.filename, sysfiles.size,
(CASE WHEN sysfilegroups.groupid IS NULL THEN 'log' ELSE 'rows' END) AS type_desc, sysfiles.maxsize, sysfiles.growth,
CAST(CASE WHEN (sysfiles.status & 0x100000) <> 0 THEN 1 ELSE 0 END AS bit) AS is_percent_growth
FROM sysfiles
LEFT OUTER JOIN sysfilegroups	ON (sysfilegroups.groupid = sysfiles.groupid)";
                }

                using (var connection = OpenConnection(project, databaseName))
                using (var reader = ExecuteQuery(connection, fileInfoQuery, CreateParameter("@databaseName", databaseName)))
                {
                    while (reader.Read())
                    {
                        var groupName = reader.IsDBNull(0) ? "" : reader.GetString(0);
                        var name = reader.GetString(1);
                        var fileName = reader.GetString(2);
                        // SqlInt32.Value throws on NULL; the catch below then returns the files
                        // read so far.
                        int size = reader.GetSqlInt32(3).Value;
                        var type = reader.GetString(4);
                        int maxSize = reader.GetSqlInt32(5).Value;
                        int growth = reader.GetSqlInt32(6).Value;
                        bool isPercentGrowth = reader.GetSqlBoolean(7).Value;
                        var info = new DatabaseFileInfo(name, fileName, groupName, size, type, maxSize, growth, isPercentGrowth);
                        dbFileInfos.Add(info);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so an empty list can mean either no access or a
                // failed query.
                s_Log.Info("Ignored Exception in GetDatabaseInfo()", ex);
            }
            return dbFileInfos;
        }

        /// <summary>
        /// Reads value_in_use for the listed configuration names and keys each value by the mapped
        /// Prop.InternalName. On 2000 and earlier it returns an empty dictionary.
        /// </summary>
        private Dictionary<string, string> RunSysConfigurationsQuery(IProject project, Dictionary<string, Prop> configToPropNames)
        {
            var serverVersion = GetVersion(project);
            var output = new Dictionary<string, string>();

            if (serverVersion.Major > SQL_SERVER_2000)
            {
                var sb = new StringBuilder(
                    @"SELECT
cfg.name AS [name],
cfg.value_in_use AS [value]
FROM
sys.configurations AS cfg
WHERE
");
                sb.Append("(");
                // Each name is inlined as an N'...' literal followed by " or ". With two names the
                // clause is "(cfg.name=N'a' or cfg.name=N'b' or (0!=0) )".
                foreach (var cfgName in configToPropNames.Keys)
                    sb.AppendFormat("cfg.name=N'{0}' or ", cfgName);
                // The always-false term closes the trailing " or ", and with an empty map it makes
                // the clause match nothing.
                sb.Append("(0!=0) )");

                using (var connection = OpenConnection(project))
                using (var sqlCommand = new SqlCommand(sb.ToString(), connection))
                {
                    var reader = sqlCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        // The returned name indexes the map, so a name spelled differently from
                        // the map key throws KeyNotFoundException.
                        var prop = configToPropNames[reader["name"].ToString()];
                        var value = reader["value"].ToString();
                        output.Add(prop.InternalName, value);
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Turns the first row into alias-to-text pairs on a connection to the default database. A
        /// DBNull value becomes "" through ToString, and a repeated alias keeps the last value. The
        /// query is expected to return at least one row.
        /// </summary>
        private static Dictionary<string, string> RunBasicPropertiesQuery(IProject project, string queryStr, params SqlParameter[] parameters)
        {
            var output = new Dictionary<string, string>();
            using (var connection = OpenConnection(project))
            {
                SqlDataReader sqlDataReader;
                using (var sqlCommand = new SqlCommand(queryStr, connection))
                {
                    sqlCommand.Parameters.AddRange(parameters);
                    sqlDataReader = sqlCommand.ExecuteReader();
                    sqlDataReader.Read();
                }
                for (var i = 0; i < sqlDataReader.FieldCount; i++)
                    output[sqlDataReader.GetName(i)] = sqlDataReader.GetValue(i).ToString();
            }
            return output;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the project's default data source is not a
        /// live database.
        /// </summary>
        private static LiveDatabaseSource GetLiveDatabaseSource(IProject project)
        {
            return (LiveDatabaseSource)project.DefaultDataSource;
        }

        /// <summary>
        /// The caller owns the open connection and must dispose it.
        /// </summary>
        private static SqlConnection OpenConnection(IProject project)
        {
            var connection = new SqlConnection(GetLiveDatabaseSource(project).ToConnectionString());
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Uses the same server and credentials but targets databaseName. A null user name is
        /// passed when integrated security is used.
        /// </summary>
        private static SqlConnection OpenConnection(IProject project, string databaseName)
        {
            var dbSrc = GetLiveDatabaseSource(project);
            var connection = new SqlConnection(SQLServer.GetConnectionString(
                dbSrc.ServerName, databaseName,
                dbSrc.IntegratedSecurity ? null : dbSrc.UserName, dbSrc.Password,
                " - SQL DOC", -1));
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Some callers test the result for null before reading Major, and others read Major
        /// directly.
        /// </summary>
        public SQLServerVersion GetVersion(IProject project)
        {
            var dbSrc = GetLiveDatabaseSource(project);

            var sqlServerObj = new SQLServer(dbSrc.IntegratedSecurity, dbSrc.ServerName,
                                     dbSrc.IntegratedSecurity ? null : dbSrc.UserName, dbSrc.Password);
            return sqlServerObj.GetVersion();
        }

        /// <summary>
        /// Flattens the dictionaries in argument order into a new one: {a:1} and {b:2} give {a:1,
        /// b:2}. A key present in two inputs makes ToDictionary throw ArgumentException.
        /// </summary>
        private static Dictionary<string, string> Merge(params Dictionary<string, string>[] dictionaries)
        {
            return dictionaries.SelectMany(dict => dict)
                .ToDictionary(item => item.Key, item => item.Value);
        }
    }
}
