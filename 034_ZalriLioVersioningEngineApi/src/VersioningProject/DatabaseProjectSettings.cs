/*
 * Holds a database project's settings as mutable, serializable properties: the migration log
 * names, subfolder names, build, drift and sync flags, and the object lists used for import and
 * sync filtering. Each list property starts out empty rather than null. The *String properties
 * turn those lists into one semicolon-terminated, line-separated block through a shared static
 * formatter. The class also implements IComparisonFilterSettings explicitly, which hands
 * comparison code the filter path, the log schema and the fixed internal object names. The
 * Get*SubFolder helpers resolve subfolder names against a project folder, and
 * SetMigrationOrderFromIdList rewrites the stored execution order from migration references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    [Serializable]
    public class DatabaseProjectSettings : IComparisonFilterSettings
    {
#pragma warning disable CA1722
        /// <summary>
        /// These four names are compile-time constants, so any code compiled against them embeds
        /// the values. They reach IComparisonFilterSettings through the explicit members below. The
        /// log schema passed there comes from MigrationLogSchemaName, not from
        /// DefaultMigrationLogSchemaName.
        /// </summary>
        public const String MigrationTableName = "__MigrationLog";
        public const String MigrationViewName = "__MigrationLogCurrent";
        public const String DefaultMigrationLogSchemaName = "dbo";
        public const String SnapshotTableName = "__SchemaSnapshot";
        /// <summary>
        /// Every List property is initialized to an empty list, so the string helpers below return
        /// an empty string until entries are added. If a caller assigns null instead, String.Join
        /// throws ArgumentNullException on the next read.
        /// </summary>
        public List<String> AdditionalScriptFolders { get; set; } = new List<string>();
        public Boolean AlwaysUseDefaultConnectionForShadowDatabase { get; set; }
        public Boolean BaselineAllDeployChangesMigrations { get; set; }
        public String BaselineUpToMigrationId { get; set; }
        public List<String> BaselineExcludedMigrations { get; set; } = new List<String>();
        public Boolean BuildingInsideVisualStudio { get; set; }
        public Boolean BuildOptionBackupShadowDatabase { get; set; }
        public Boolean BuildOptionSkipLocalSqlBackup { get; set; }
        public Boolean BuildOptionSkipShadowDeployVS { get; set; }
        public Boolean BuildOptionSkipThreePartNameCheck { get; set; }
        public String DatabaseObjectFilterPath { get; set; }
        public String DatabasePackageVersion { get; set; }
        public Boolean DBDeployOnBuild { get; set; }
        public Boolean DBDeployOnNewDatabaseBuild { get; set; }
        public Boolean DBReSyncOnBuild { get; set; }
        public TransactionHandlingMode DefaultTransactionHandlingMode { get; set; }
        public Boolean? DeployChangesForProgrammableObjects { get; set; }
        public Boolean DeployChangesImportSchemaFolders { get; set; }
        public List<DatabaseObjectType> DeployChangesImportObjectTypes { get; set; } = new List<DatabaseObjectType>();
        public Boolean DeployChangesInitialImportDone { get; set; }
        public List<String> DeployChangesExecutionOrder { get; set; } = new List<string>();
        public String DeployChangesSubFolder { get; set; }
        public String DeployChangesUnsupportedSubFolder { get; set; }
        public String DeployOnceSubFolder { get; set; }
        /// <summary>
        /// DeployOnceSubFolder has no initializer, so it stays null until it is assigned. This
        /// class never copies this default into it, and GetDeployOnceSubFolder needs a non-null
        /// value.
        /// </summary>
        public const String DeployOnceSubFolderDefault = "Migrations";
        public Settings.MigrationOrderingStrategy MigrationOrderingStrategy { get; set; }
        public Settings.MigrationVersioningStrategy MigrationVersioningStrategy { get; set; }
        public Settings.BaseliningStrategy BaseliningStrategy { get; set; }
        public Boolean DriftOptionBlockDataLoss { get; set; }
        public Boolean DriftOptionDropMissingObjects { get; set; }
        public String DSP { get; set; }
        public Boolean GenerateOctopusNuPkg { get; set; }
        public Boolean GenerateSqlPackage { get; set; }
        public String IntermediateOutputPath { get; set; }
        public List<String> ExcludeColumnsFromDataSync { get; set; } = new List<string>();
        public List<String> ExcludeObjectsFromImport { get; set; } = new List<string>();
        public List<String> ExcludeObjectsFromSync { get; set; } = new List<string>();
        public List<String> IncludeObjectsInDataSync { get; set; } = new List<string>();
        public String MigrationLogSchemaName { get; set; }
        public String MSBuildProjectFullPath { get; set; }
        public List<SettingsItem> None { get; set; } = new List<SettingsItem>();
        public Boolean OctoOptionDeployToLocalInstance { get; set; }
        public Boolean OctoPackAppendDateToDescription { get; set; }
        public String PackageScriptBatchExecutionStrategy { get; set; }
        public String PostDeploymentSubFolder { get; set; }
        public String PreDeploymentSubFolder { get; set; }
        public String ReadyRollToolsVersion { get; set; }
        public String SchemaModelSubFolder { get; set; }
        public Boolean SkipBaselineCheck { get; set; }
        public List<SettingsItem> SqlCmdVariable { get; set; } = new List<SettingsItem>();
        public Boolean SuppressTeamCityMessages { get; set; }
        public Boolean SyncDataOptionCaseSensitiveObjectDefinition { get; set; }
        public Boolean SyncDataOptionCompressTemporaryFiles { get; set; }
        public Boolean SyncDataOptionDisableDdlTriggers { get; set; }
        public Boolean SyncDataOptionDisableDmlTriggers { get; set; }
        public Boolean SyncDataOptionDisableForeignKeys { get; set; }
        public Boolean SyncDataOptionDontIncludeCommentsInScript { get; set; }
        public Boolean SyncDataOptionDropKeysIndexesAndConstraints { get; set; }
        public Boolean SyncDataOptionForceBinaryCollation { get; set; }
        public Boolean SyncDataOptionIncludeTimestampColumns { get; set; }
        public Boolean SyncDataOptionReseedIdentityColumns { get; set; }
        public Boolean SyncDataOptionSkipIntegrityChecksForForeignKeys { get; set; }
        public Boolean SyncDataOptionTransportClrDataTypesAsBinary { get; set; }
        public Boolean SyncDataOptionTreatEmptyStringAsNull { get; set; }
        public Boolean SyncDataOptionTrimTrailingSpaces { get; set; }
        public Boolean SyncDataOptionUseChecksumComparison { get; set; }
        public Boolean SyncDataOptionUseMaxPrecisionForFloatComparison { get; set; }
        public Boolean SyncOptionAddWithEncryption { get; set; }
        public Boolean SyncOptionCaseSensitiveObjectDefinition { get; set; }
        public Boolean SyncOptionConsiderNextFilegroupInPartitionSchemes { get; set; }
        public Boolean SyncOptionDecryptEncryptedObjects { get; set; }
        public Boolean SyncOptionDisableDdlTriggers { get; set; }
        public Boolean SyncOptionIgnoreAnsiOptions { get; set; }
        public Boolean SyncOptionIgnoreBindings { get; set; }
        public Boolean SyncOptionIgnoreCollations { get; set; }
        public Boolean SyncOptionIgnoreColumnsOrder { get; set; }
        public Boolean SyncOptionIgnoreCommentsInBodies { get; set; }
        public Boolean SyncOptionIgnoreConstraintNotForReplicationAttribute { get; set; }
        public Boolean SyncOptionIgnoreConstraintWithNoCheckAttribute { get; set; }
        public Boolean SyncOptionIgnoreDataCompression { get; set; }
        public Boolean SyncOptionIgnoreDataspaces { get; set; }
        public Boolean SyncOptionIgnoreDmlTriggers { get; set; }
        public Boolean SyncOptionIgnoreExtendedProperties { get; set; }
        public Boolean SyncOptionIgnoreFillFactor { get; set; }
        public Boolean SyncOptionIgnoreFullTextIndexing { get; set; }
        public Boolean SyncOptionIgnoreIdentitySeedAndIncrement { get; set; }
        public Boolean SyncOptionIgnoreIndexes { get; set; }
        public Boolean SyncOptionIgnoreIndexLockAttributes { get; set; }
        public Boolean SyncOptionIgnoreInsteadOfTriggers { get; set; }
        public Boolean SyncOptionIgnoreNocheckAndWithNocheckAttributes { get; set; }
        public Boolean SyncOptionIgnorePermissions { get; set; }
        public Boolean SyncOptionIgnoreQueueEventNotifications { get; set; }
        public Boolean SyncOptionIgnoreReplicationTriggers { get; set; }
        public Boolean SyncOptionIgnoreSchemaObjectAuthorization { get; set; }
        public Boolean SyncOptionIgnoreSquareBrackets { get; set; }
        public Boolean SyncOptionIgnoreStatistics { get; set; }
        public Boolean SyncOptionIgnoreStatisticsNorecompute { get; set; }
        public Boolean SyncOptionIgnoreSynonymDatabaseAndServerName { get; set; }
        public Boolean SyncOptionIgnoretSQLt { get; set; }
        public Boolean SyncOptionIgnoreUserProperties { get; set; }
        public Boolean SyncOptionIgnoreUsersPermissionsAndRoleMemberships { get; set; }
        public Boolean SyncOptionIgnoreWhiteSpace { get; set; }
        public Boolean SyncOptionIgnoreWithElementOrder { get; set; }
        public Boolean SyncOptionIgnoreWithEncryption { get; set; }
        public Boolean SyncOptionIncludeDependentObjects { get; set; }
        public Boolean SyncOptionIncludeExistenceChecks { get; set; }
        public Boolean SyncOptionUseCompatibilityLevel { get; set; }
        public Boolean SyncOptionUseDropCreateInsteadOfAlter { get; set; }
        public Boolean SyncToOfflineSchemaModel { get; set; }
        public Boolean SyncToOfflineSchemaModelBySchema { get; set; }
        public List<DatabaseObjectType> SyncToOfflineSchemaModelObjectTypes { get; set; } = new List<DatabaseObjectType>();
        public String TEAMCITY_VERSION { get; set; }
        public String VisualStudioVersion { get; set; }
#pragma warning restore CA1722

        /// <summary>
        /// True only when DeployChangesForProgrammableObjects is explicitly true and
        /// DeployChangesInitialImportDone is false. GetValueOrDefault turns null into false, so
        /// (null, false) gives false and (true, false) gives true.
        /// </summary>
        public bool IsInitialDeployChangesImportPending => DeployChangesForProgrammableObjects.GetValueOrDefault() && !DeployChangesInitialImportDone;

        /// <summary>
        /// Each *String property reformats its list on every read through _getObjectListString.
        /// Nothing is cached, so a change to the list shows up on the next read.
        /// </summary>
        public String ExcludedObjectsFromSyncString => _getObjectListString(ExcludeObjectsFromSync);

        public String IncludeObjectsInDataSyncString => _getObjectListString(IncludeObjectsInDataSync);

        public String ExcludeColumnsFromDataSyncString => _getObjectListString(ExcludeColumnsFromDataSync);

        public String ExcludeObjectsFromImportString => _getObjectListString(ExcludeObjectsFromImport);

        public String DeployChangesExecutionOrderString => _getObjectListString(DeployChangesExecutionOrder);

        public String AdditionalScriptFoldersString => _getObjectListString(AdditionalScriptFolders);

        /// <summary>
        /// These explicit implementations can be reached only through an IComparisonFilterSettings
        /// reference. The schema name may be null if MigrationLogSchemaName was never set, while
        /// the three table and view names are always the constants above.
        /// </summary>
        String IComparisonFilterSettings.FilterPath => DatabaseObjectFilterPath;

        String IComparisonFilterSettings.InternalObjMigrationLogSchemaName => MigrationLogSchemaName;

        String IComparisonFilterSettings.InternalObjMigrationTableName => MigrationTableName;

        String IComparisonFilterSettings.InternalObjMigrationViewName => MigrationViewName;

        String IComparisonFilterSettings.InternalObjSnapshotTableName => SnapshotTableName;

        /// <summary>
        /// Combines the project folder's full path with the configured subfolder name. A null name
        /// makes Path.Combine throw ArgumentNullException, and a null projectFolder fails on
        /// FullName. A rooted name comes back as it is, because Path.Combine drops the first path
        /// when the second is rooted. DirectoryInfo only wraps the path, so the folder need not
        /// exist.
        /// </summary>
        public DirectoryInfo GetDeployOnceSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, DeployOnceSubFolder));
        }

        /// <summary>
        /// This helper and the next two resolve their paths the same way as GetDeployOnceSubFolder,
        /// each using its own subfolder setting and throwing on the same null inputs.
        /// </summary>
        public DirectoryInfo GetDeployChangesSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, DeployChangesSubFolder));
        }

        public DirectoryInfo GetDeployChangesUnsupportedSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, DeployChangesUnsupportedSubFolder));
        }

        public DirectoryInfo GetSchemaModelSubFolder(DirectoryInfo projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder.FullName, SchemaModelSubFolder));
        }

        /// <summary>
        /// Replaces DeployChangesExecutionOrder with a new list in the same order as the input; the
        /// old list object is discarded, not cleared. Each entry is the reference's
        /// MigrationRefString: the Guid in its default hyphenated form, a pipe, then the subpath,
        /// so a reference with subpath Procs\A.sql becomes {id}|Procs\A.sql. A null input makes
        /// Select throw ArgumentNullException.
        /// </summary>
        public void SetMigrationOrderFromIdList(IList<MigrationRef> migrationRefsInOrder)
        {
            DeployChangesExecutionOrder = migrationRefsInOrder.Select((x) => x.MigrationRefString).ToList();
        }

        /// <summary>
        /// Joins the entries with a semicolon plus CRLF, then wraps any non-empty result in a
        /// leading CRLF and a trailing semicolon plus CRLF. For example, ["dbo.A", "dbo.B"] gives
        /// "dbo.A;\r\ndbo.B" and then "\r\ndbo.A;\r\ndbo.B;\r\n". An empty list, or a list holding
        /// one empty string, joins to "" and is returned unwrapped. Two empty strings join to
        /// ";\r\n" and become "\r\n;\r\n;\r\n".
        /// </summary>
        private static String _getObjectListString(List<String> objectList)
        {
            String concatString = String.Join(";\r\n", objectList);
            if ((concatString != null) && (concatString.Length > 0))
            {
                concatString = String.Format("\r\n{0};\r\n", concatString);
            }
            return concatString;
        }
    }
}
