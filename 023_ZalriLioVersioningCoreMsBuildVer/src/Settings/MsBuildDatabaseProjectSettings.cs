/*
 * Holds a project's settings as nullable auto-properties, so a setting that was never given stays
 * null and can be told apart from an explicit false or any explicit enum member. Nothing here
 * validates, parses or links values; the legacy handler reads DeployOnceUseSemver,
 * SemverInitialBaseline and BaselineUpToMigrationId to fill MigrationOrdering and then Baselining,
 * in that order, when those are null. No list property has an initializer, so each stays null
 * until assigned.
 */
namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
    using System;
    using System.Collections.Generic;
    using ApiVersioningProject = ZalriLio.Versioning.Engine.Api.VersioningProject;

    /// <summary>
    /// Serializable lets runtime serializers that honor the attribute, such as BinaryFormatter,
    /// process instances, provided the element types in the lists are serializable too.
    /// </summary>
    [Serializable]
    internal sealed class MsBuildDatabaseProjectSettings
    {
        /// <summary>
        /// Null means no baselining strategy was given; the legacy handler returns early when this
        /// has a value, so setting it first keeps the handler from changing it.
        /// </summary>
        public ApiVersioningProject.Settings.BaseliningStrategy? Baselining { get; set; }
        /// <summary>
        /// Null until assigned, and null differs from an empty list, so readers must handle both.
        /// </summary>
        public List<string> AdditionalScriptFolders { get; set; }
        public bool? AlwaysUseDefaultConnectionForShadowDatabase { get; set; }
        public bool? BaselineAllDeployChangesMigrations { get; set; }
        public List<string> BaselineExcludedMigrations { get; set; }
        /// <summary>
        /// The legacy handler tests it with string.IsNullOrEmpty, so null and empty both count as
        /// absent; a non-empty value together with FileName ordering gives FileBased baselining
        /// when none is set.
        /// </summary>
        public string BaselineUpToMigrationId { get; set; }
        public bool? BuildingInsideVisualStudio { get; set; }
        public bool? BuildOptionBackupShadowDatabase { get; set; }
        public bool? BuildOptionSkipLocalSqlBackup { get; set; }
        public bool? BuildOptionSkipShadowDeployVS { get; set; }
        public bool? BuildOptionSkipThreePartNameCheck { get; set; }
        public string DatabaseObjectFilterPath { get; set; }
        public string DatabasePackageVersion { get; set; }
        /// <summary>
        /// Null means no default mode was given; any enum member, the default one included, counts
        /// as explicitly set.
        /// </summary>
        public ApiVersioningProject.TransactionHandlingMode? DefaultTransactionHandlingMode { get; set; }
        public bool? DBDeployOnBuild { get; set; }
        public bool? DBDeployOnNewDatabaseBuild { get; set; }
        public bool? DBReSyncOnBuild { get; set; }
        public List<string> DeployChangesExecutionOrder { get; set; }
        public bool? DeployChangesForProgrammableObjects { get; set; }
        /// <summary>
        /// Element type is the engine's object type enum; the list may be null, empty or hold
        /// duplicates, as nothing here filters it.
        /// </summary>
        public List<Engine.Api.DatabaseObjectType> DeployChangesImportObjectTypes { get; set; }
        public bool? DeployChangesImportSchemaFolders { get; set; }
        public bool? DeployChangesInitialImportDone { get; set; }
        public string DeployChangesSubFolder { get; set; }
        public string DeployChangesUnsupportedSubFolder { get; set; }
        public string DeployOnceSubFolder { get; set; }
        /// <summary>
        /// Legacy flag read only when MigrationOrdering is null: true maps to SemanticVersioning,
        /// false to FileName, null maps to nothing; it is one of the two names listed for removal
        /// on update.
        /// </summary>
        public bool? DeployOnceUseSemver { get; set; }
        /// <summary>
        /// Null until set or derived from DeployOnceUseSemver; the baselining rules compare it with
        /// FileName, so a null value counts as not FileName and takes the FolderBased branch when
        /// SemverInitialBaseline is true.
        /// </summary>
        public ApiVersioningProject.Settings.MigrationOrderingStrategy? MigrationOrdering { get; set; }
        public bool? DriftOptionBlockDataLoss { get; set; }
        public bool? DriftOptionDropMissingObjects { get; set; }
        public string DSP { get; set; }
        public List<string> ExcludeColumnsFromDataSync { get; set; }
        public List<string> ExcludeObjectsFromImport { get; set; }
        public List<string> ExcludeObjectsFromSync { get; set; }
        public bool? GenerateOctopusNuPkg { get; set; }
        public bool? GenerateSqlPackage { get; set; }
        public List<string> IncludeObjectsInDataSync { get; set; }
        public string IntermediateOutputPath { get; set; }
        public string MigrationLogSchemaName { get; set; }
        public string MSBuildProjectFullPath { get; set; }
        /// <summary>
        /// Same element type as SqlCmdVariable; both are null until assigned.
        /// </summary>
        public List<ApiVersioningProject.SettingsItem> None { get; set; }
        public bool? OctoOptionDeployToLocalInstance { get; set; }
        public bool? OctoPackAppendDateToDescription { get; set; }
        public string PackageScriptBatchExecutionStrategy { get; set; }
        public string PostDeploymentSubFolder { get; set; }
        public string PreDeploymentSubFolder { get; set; }
        public string ReadyRollToolsVersion { get; set; }
        public string SchemaModelSubFolder { get; set; }
        /// <summary>
        /// Legacy flag, also listed for removal on update: true with a non-FileName ordering gives
        /// FolderBased baselining when Baselining is null; for example true with ordering null
        /// yields FolderBased, while true with FileName falls through to the
        /// BaselineUpToMigrationId check.
        /// </summary>
        public bool? SemverInitialBaseline { get; set; }
        public bool? SkipBaselineCheck { get; set; }
        /// <summary>
        /// Holds SettingsItem entries; order and duplicates are kept as assigned, since the class
        /// does no filtering.
        /// </summary>
        public List<ApiVersioningProject.SettingsItem> SqlCmdVariable { get; set; }
        public bool? SuppressTeamCityMessages { get; set; }
        public bool? SyncDataOptionCaseSensitiveObjectDefinition { get; set; }
        public bool? SyncDataOptionCompressTemporaryFiles { get; set; }
        public bool? SyncDataOptionDisableDdlTriggers { get; set; }
        public bool? SyncDataOptionDisableDmlTriggers { get; set; }
        public bool? SyncDataOptionDisableForeignKeys { get; set; }
        public bool? SyncDataOptionDontIncludeCommentsInScript { get; set; }
        public bool? SyncDataOptionDropKeysIndexesAndConstraints { get; set; }
        public bool? SyncDataOptionForceBinaryCollation { get; set; }
        public bool? SyncDataOptionIncludeTimestampColumns { get; set; }
        public bool? SyncDataOptionReseedIdentityColumns { get; set; }
        public bool? SyncDataOptionSkipIntegrityChecksForForeignKeys { get; set; }
        public bool? SyncDataOptionTransportClrDataTypesAsBinary { get; set; }
        public bool? SyncDataOptionTreatEmptyStringAsNull { get; set; }
        public bool? SyncDataOptionTrimTrailingSpaces { get; set; }
        public bool? SyncDataOptionUseChecksumComparison { get; set; }
        public bool? SyncDataOptionUseMaxPrecisionForFloatComparison { get; set; }
        /// <summary>
        /// Each nullable flag here is independent of the others; the class enforces no combination,
        /// so mutually exclusive choices must be checked by whatever consumes the settings.
        /// </summary>
        public bool? SyncOptionAddWithEncryption { get; set; }
        public bool? SyncOptionCaseSensitiveObjectDefinition { get; set; }
        public bool? SyncOptionConsiderNextFilegroupInPartitionSchemes { get; set; }
        public bool? SyncOptionDecryptEncryptedObjects { get; set; }
        public bool? SyncOptionDisableDdlTriggers { get; set; }
        public bool? SyncOptionIgnoreAnsiOptions { get; set; }
        public bool? SyncOptionIgnoreBindings { get; set; }
        public bool? SyncOptionIgnoreCollations { get; set; }
        public bool? SyncOptionIgnoreColumnsOrder { get; set; }
        public bool? SyncOptionIgnoreCommentsInBodies { get; set; }
        public bool? SyncOptionIgnoreConstraintNotForReplicationAttribute { get; set; }
        public bool? SyncOptionIgnoreConstraintWithNoCheckAttribute { get; set; }
        public bool? SyncOptionIgnoreDataCompression { get; set; }
        public bool? SyncOptionIgnoreDataspaces { get; set; }
        public bool? SyncOptionIgnoreDmlTriggers { get; set; }
        public bool? SyncOptionIgnoreExtendedProperties { get; set; }
        public bool? SyncOptionIgnoreFillFactor { get; set; }
        public bool? SyncOptionIgnoreFullTextIndexing { get; set; }
        public bool? SyncOptionIgnoreIdentitySeedAndIncrement { get; set; }
        public bool? SyncOptionIgnoreIndexes { get; set; }
        public bool? SyncOptionIgnoreIndexLockAttributes { get; set; }
        public bool? SyncOptionIgnoreInsteadOfTriggers { get; set; }
        public bool? SyncOptionIgnoreNocheckAndWithNocheckAttributes { get; set; }
        public bool? SyncOptionIgnorePermissions { get; set; }
        public bool? SyncOptionIgnoreQueueEventNotifications { get; set; }
        public bool? SyncOptionIgnoreReplicationTriggers { get; set; }
        public bool? SyncOptionIgnoreSchemaObjectAuthorization { get; set; }
        public bool? SyncOptionIgnoreSquareBrackets { get; set; }
        public bool? SyncOptionIgnoreStatistics { get; set; }
        public bool? SyncOptionIgnoreStatisticsNorecompute { get; set; }
        public bool? SyncOptionIgnoreSynonymDatabaseAndServerName { get; set; }
        public bool? SyncOptionIgnoretSQLt { get; set; }
        public bool? SyncOptionIgnoreUserProperties { get; set; }
        public bool? SyncOptionIgnoreUsersPermissionsAndRoleMemberships { get; set; }
        public bool? SyncOptionIgnoreWhiteSpace { get; set; }
        public bool? SyncOptionIgnoreWithElementOrder { get; set; }
        public bool? SyncOptionIgnoreWithEncryption { get; set; }
        public bool? SyncOptionIncludeDependentObjects { get; set; }
        public bool? SyncOptionIncludeExistenceChecks { get; set; }
        public bool? SyncOptionUseCompatibilityLevel { get; set; }
        public bool? SyncOptionUseDropCreateInsteadOfAlter { get; set; }
        /// <summary>
        /// These two flags and the object type list below are not tied together here; the list can
        /// be set while both flags are null or false.
        /// </summary>
        public bool? SyncToOfflineSchemaModel { get; set; }
        public bool? SyncToOfflineSchemaModelBySchema { get; set; }
        public List<Engine.Api.DatabaseObjectType> SyncToOfflineSchemaModelObjectTypes { get; set; }
        /// <summary>
        /// Plain strings that stay null when not supplied; no format or version parsing happens in
        /// this class.
        /// </summary>
        public string TEAMCITY_VERSION { get; set; }
        public string VisualStudioVersion { get; set; }
    }
}
