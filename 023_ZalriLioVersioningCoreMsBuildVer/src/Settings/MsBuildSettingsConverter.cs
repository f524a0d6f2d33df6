/*
 * Builds the engine's database project settings from values gathered from an MSBuild project.
 * Convert first takes a full set of defaults from the injected factory, then overlays every
 * MSBuild value that is not null, so a property left unset in the build keeps its default. It then
 * applies the baselining values and finally derives the migration versioning strategy from the
 * ordering strategy that has just been resolved. The defaults object is mutated in place and
 * returned, so the caller receives the same instance the factory handed out.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
    /// <summary>
    /// Adapter between the MSBuild-facing settings shape and the engine settings type; all
    /// conversion logic lives in Convert and its two static helpers, and the only state held is the
    /// defaults factory.
    /// </summary>
    internal sealed class MsBuildSettingsConverter : IMsBuildSettingsConverter
    {
        /// <summary>
        /// Supplies the starting point for every conversion; the factory is asked for defaults on
        /// each call to Convert, so settings resolved for one call are not carried over into the
        /// next unless the factory itself does so.
        /// </summary>
        private readonly IDefaultSettingsFactory _defaultSettingsFactory;

        /// <summary>
        /// The factory is stored exactly as passed in and is first called in Convert, so a null
        /// here only shows up as an exception on the first conversion.
        /// </summary>
        public MsBuildSettingsConverter(IDefaultSettingsFactory defaultSettingsFactory)
        {
            _defaultSettingsFactory = defaultSettingsFactory;
        }

        /// <summary>
        /// Resolves each setting with the rule "MSBuild value if not null, otherwise default" and
        /// returns the defaults object after mutation. A null msBuildSettings throws
        /// NullReferenceException at the first property read, before any value has been copied.
        /// </summary>
        public Engine.Api.VersioningProject.DatabaseProjectSettings Convert(MsBuildDatabaseProjectSettings msBuildSettings)
        {
            // All later steps write into this object, so every property the MSBuild side leaves
            // null keeps whatever value the factory put here.
            var settings = _defaultSettingsFactory.GetDefaultSettings();

            // The null-coalescing pattern treats only null as "not specified". Any explicit value
            // wins, including false, zero or an empty string, so an empty folder setting from the
            // build replaces a non-empty default rather than falling back to it.
            settings.AdditionalScriptFolders = msBuildSettings.AdditionalScriptFolders ?? settings.AdditionalScriptFolders;
            settings.AlwaysUseDefaultConnectionForShadowDatabase = msBuildSettings.AlwaysUseDefaultConnectionForShadowDatabase ?? settings.AlwaysUseDefaultConnectionForShadowDatabase;
            settings.BuildingInsideVisualStudio = msBuildSettings.BuildingInsideVisualStudio ?? settings.BuildingInsideVisualStudio;
            settings.BuildOptionBackupShadowDatabase = msBuildSettings.BuildOptionBackupShadowDatabase ?? settings.BuildOptionBackupShadowDatabase;
            settings.BuildOptionSkipLocalSqlBackup = msBuildSettings.BuildOptionSkipLocalSqlBackup ?? settings.BuildOptionSkipLocalSqlBackup;
            settings.BuildOptionSkipShadowDeployVS = msBuildSettings.BuildOptionSkipShadowDeployVS ?? settings.BuildOptionSkipShadowDeployVS;
            settings.BuildOptionSkipThreePartNameCheck = msBuildSettings.BuildOptionSkipThreePartNameCheck ?? settings.BuildOptionSkipThreePartNameCheck;
            // For reference-typed values such as paths and lists, the MSBuild reference replaces
            // the default outright; nothing is merged or appended.
            settings.DatabaseObjectFilterPath = msBuildSettings.DatabaseObjectFilterPath ?? settings.DatabaseObjectFilterPath;
            settings.DatabasePackageVersion = msBuildSettings.DatabasePackageVersion ?? settings.DatabasePackageVersion;
            // Worked example: if the default DBDeployOnBuild is true and the build sets it to
            // false, the result is false. If the build leaves it unset (null), the result stays
            // true.
            settings.DBDeployOnBuild = msBuildSettings.DBDeployOnBuild ?? settings.DBDeployOnBuild;
            settings.DBDeployOnNewDatabaseBuild = msBuildSettings.DBDeployOnNewDatabaseBuild ?? settings.DBDeployOnNewDatabaseBuild;
            settings.DBReSyncOnBuild = msBuildSettings.DBReSyncOnBuild ?? settings.DBReSyncOnBuild;
            settings.DefaultTransactionHandlingMode = msBuildSettings.DefaultTransactionHandlingMode ?? settings.DefaultTransactionHandlingMode;
            settings.DeployChangesExecutionOrder = msBuildSettings.DeployChangesExecutionOrder ?? settings.DeployChangesExecutionOrder;
            settings.DeployChangesForProgrammableObjects = msBuildSettings.DeployChangesForProgrammableObjects ?? settings.DeployChangesForProgrammableObjects;
            // When the build supplies a list of object types or schema folders, that list fully
            // replaces the default one. If the build wants to keep the default entries, it has to
            // repeat them.
            settings.DeployChangesImportObjectTypes = msBuildSettings.DeployChangesImportObjectTypes ?? settings.DeployChangesImportObjectTypes;
            settings.DeployChangesImportSchemaFolders = msBuildSettings.DeployChangesImportSchemaFolders ?? settings.DeployChangesImportSchemaFolders;
            settings.DeployChangesInitialImportDone = msBuildSettings.DeployChangesInitialImportDone ?? settings.DeployChangesInitialImportDone;
            settings.DeployChangesSubFolder = msBuildSettings.DeployChangesSubFolder ?? settings.DeployChangesSubFolder;
            settings.DeployChangesUnsupportedSubFolder = msBuildSettings.DeployChangesUnsupportedSubFolder ?? settings.DeployChangesUnsupportedSubFolder;
            settings.DeployOnceSubFolder = msBuildSettings.DeployOnceSubFolder ?? settings.DeployOnceSubFolder;
            // The MSBuild property is named MigrationOrdering while the engine property is
            // MigrationOrderingStrategy, so this pair does not follow the same-name pattern of the
            // lines around it. The value resolved here is read later by
            // SetMigrationVersioningStrategy.
            settings.MigrationOrderingStrategy = msBuildSettings.MigrationOrdering ?? settings.MigrationOrderingStrategy;
            settings.DriftOptionBlockDataLoss = msBuildSettings.DriftOptionBlockDataLoss ?? settings.DriftOptionBlockDataLoss;
            settings.DriftOptionDropMissingObjects = msBuildSettings.DriftOptionDropMissingObjects ?? settings.DriftOptionDropMissingObjects;
            settings.DSP = msBuildSettings.DSP ?? settings.DSP;
            // Data-sync include and exclude values are copied independently; nothing here checks
            // them against each other, so both can end up set at once.
            settings.ExcludeColumnsFromDataSync = msBuildSettings.ExcludeColumnsFromDataSync ?? settings.ExcludeColumnsFromDataSync;
            settings.ExcludeObjectsFromImport = msBuildSettings.ExcludeObjectsFromImport ?? settings.ExcludeObjectsFromImport;
            settings.ExcludeObjectsFromSync = msBuildSettings.ExcludeObjectsFromSync ?? settings.ExcludeObjectsFromSync;
            settings.GenerateOctopusNuPkg = msBuildSettings.GenerateOctopusNuPkg ?? settings.GenerateOctopusNuPkg;
            settings.GenerateSqlPackage = msBuildSettings.GenerateSqlPackage ?? settings.GenerateSqlPackage;
            settings.IncludeObjectsInDataSync = msBuildSettings.IncludeObjectsInDataSync ?? settings.IncludeObjectsInDataSync;
            settings.IntermediateOutputPath = msBuildSettings.IntermediateOutputPath ?? settings.IntermediateOutputPath;
            settings.MigrationLogSchemaName = msBuildSettings.MigrationLogSchemaName ?? settings.MigrationLogSchemaName;
            // The project path is overridden like any other value; if the build leaves it null,
            // the default from the factory remains.
            settings.MSBuildProjectFullPath = msBuildSettings.MSBuildProjectFullPath ?? settings.MSBuildProjectFullPath;
            settings.None = msBuildSettings.None ?? settings.None;
            settings.OctoOptionDeployToLocalInstance = msBuildSettings.OctoOptionDeployToLocalInstance ?? settings.OctoOptionDeployToLocalInstance;
            settings.OctoPackAppendDateToDescription = msBuildSettings.OctoPackAppendDateToDescription ?? settings.OctoPackAppendDateToDescription;
            // Whatever the type of this strategy value, the MSBuild side must be nullable for the
            // null-coalescing operator to compile, and null is the signal to keep the default.
            settings.PackageScriptBatchExecutionStrategy = msBuildSettings.PackageScriptBatchExecutionStrategy ?? settings.PackageScriptBatchExecutionStrategy;
            settings.PostDeploymentSubFolder = msBuildSettings.PostDeploymentSubFolder ?? settings.PostDeploymentSubFolder;
            settings.PreDeploymentSubFolder = msBuildSettings.PreDeploymentSubFolder ?? settings.PreDeploymentSubFolder;
            settings.ReadyRollToolsVersion = msBuildSettings.ReadyRollToolsVersion ?? settings.ReadyRollToolsVersion;
            settings.SchemaModelSubFolder = msBuildSettings.SchemaModelSubFolder ?? settings.SchemaModelSubFolder;
            settings.SkipBaselineCheck = msBuildSettings.SkipBaselineCheck ?? settings.SkipBaselineCheck;
            settings.SqlCmdVariable = msBuildSettings.SqlCmdVariable ?? settings.SqlCmdVariable;
            // Environment-related values such as tool and build-server versions go through the
            // same null-or-override rule as the option flags.
            settings.SuppressTeamCityMessages = msBuildSettings.SuppressTeamCityMessages ?? settings.SuppressTeamCityMessages;
            settings.SyncDataOptionCaseSensitiveObjectDefinition = msBuildSettings.SyncDataOptionCaseSensitiveObjectDefinition ?? settings.SyncDataOptionCaseSensitiveObjectDefinition;
            settings.SyncDataOptionCompressTemporaryFiles = msBuildSettings.SyncDataOptionCompressTemporaryFiles ?? settings.SyncDataOptionCompressTemporaryFiles;
            settings.SyncDataOptionDisableDdlTriggers = msBuildSettings.SyncDataOptionDisableDdlTriggers ?? settings.SyncDataOptionDisableDdlTriggers;
            settings.SyncDataOptionDisableDmlTriggers = msBuildSettings.SyncDataOptionDisableDmlTriggers ?? settings.SyncDataOptionDisableDmlTriggers;
            settings.SyncDataOptionDisableForeignKeys = msBuildSettings.SyncDataOptionDisableForeignKeys ?? settings.SyncDataOptionDisableForeignKeys;
            settings.SyncDataOptionDontIncludeCommentsInScript = msBuildSettings.SyncDataOptionDontIncludeCommentsInScript ?? settings.SyncDataOptionDontIncludeCommentsInScript;
            settings.SyncDataOptionDropKeysIndexesAndConstraints = msBuildSettings.SyncDataOptionDropKeysIndexesAndConstraints ?? settings.SyncDataOptionDropKeysIndexesAndConstraints;
            settings.SyncDataOptionForceBinaryCollation = msBuildSettings.SyncDataOptionForceBinaryCollation ?? settings.SyncDataOptionForceBinaryCollation;
            settings.SyncDataOptionIncludeTimestampColumns = msBuildSettings.SyncDataOptionIncludeTimestampColumns ?? settings.SyncDataOptionIncludeTimestampColumns;
            settings.SyncDataOptionReseedIdentityColumns = msBuildSettings.SyncDataOptionReseedIdentityColumns ?? settings.SyncDataOptionReseedIdentityColumns;
            settings.SyncDataOptionSkipIntegrityChecksForForeignKeys = msBuildSettings.SyncDataOptionSkipIntegrityChecksForForeignKeys ?? settings.SyncDataOptionSkipIntegrityChecksForForeignKeys;
            settings.SyncDataOptionTransportClrDataTypesAsBinary = msBuildSettings.SyncDataOptionTransportClrDataTypesAsBinary ?? settings.SyncDataOptionTransportClrDataTypesAsBinary;
            settings.SyncDataOptionTreatEmptyStringAsNull = msBuildSettings.SyncDataOptionTreatEmptyStringAsNull ?? settings.SyncDataOptionTreatEmptyStringAsNull;
            settings.SyncDataOptionTrimTrailingSpaces = msBuildSettings.SyncDataOptionTrimTrailingSpaces ?? settings.SyncDataOptionTrimTrailingSpaces;
            settings.SyncDataOptionUseChecksumComparison = msBuildSettings.SyncDataOptionUseChecksumComparison ?? settings.SyncDataOptionUseChecksumComparison;
            settings.SyncDataOptionUseMaxPrecisionForFloatComparison = msBuildSettings.SyncDataOptionUseMaxPrecisionForFloatComparison ?? settings.SyncDataOptionUseMaxPrecisionForFloatComparison;
            // The schema-comparison option flags from here down are copied one by one with no
            // cross-checks. Pairs such as SyncOptionAddWithEncryption and
            // SyncOptionIgnoreWithEncryption can both end up true if the build sets them that way.
            settings.SyncOptionAddWithEncryption = msBuildSettings.SyncOptionAddWithEncryption ?? settings.SyncOptionAddWithEncryption;
            settings.SyncOptionCaseSensitiveObjectDefinition = msBuildSettings.SyncOptionCaseSensitiveObjectDefinition ?? settings.SyncOptionCaseSensitiveObjectDefinition;
            settings.SyncOptionConsiderNextFilegroupInPartitionSchemes = msBuildSettings.SyncOptionConsiderNextFilegroupInPartitionSchemes ?? settings.SyncOptionConsiderNextFilegroupInPartitionSchemes;
            settings.SyncOptionDecryptEncryptedObjects = msBuildSettings.SyncOptionDecryptEncryptedObjects ?? settings.SyncOptionDecryptEncryptedObjects;
            settings.SyncOptionDisableDdlTriggers = msBuildSettings.SyncOptionDisableDdlTriggers ?? settings.SyncOptionDisableDdlTriggers;
            settings.SyncOptionIgnoreAnsiOptions = msBuildSettings.SyncOptionIgnoreAnsiOptions ?? settings.SyncOptionIgnoreAnsiOptions;
            settings.SyncOptionIgnoreBindings = msBuildSettings.SyncOptionIgnoreBindings ?? settings.SyncOptionIgnoreBindings;
            settings.SyncOptionIgnoreCollations = msBuildSettings.SyncOptionIgnoreCollations ?? settings.SyncOptionIgnoreCollations;
            settings.SyncOptionIgnoreColumnsOrder = msBuildSettings.SyncOptionIgnoreColumnsOrder ?? settings.SyncOptionIgnoreColumnsOrder;
            settings.SyncOptionIgnoreCommentsInBodies = msBuildSettings.SyncOptionIgnoreCommentsInBodies ?? settings.SyncOptionIgnoreCommentsInBodies;
            settings.SyncOptionIgnoreConstraintNotForReplicationAttribute = msBuildSettings.SyncOptionIgnoreConstraintNotForReplicationAttribute ?? settings.SyncOptionIgnoreConstraintNotForReplicationAttribute;
            settings.SyncOptionIgnoreConstraintWithNoCheckAttribute = msBuildSettings.SyncOptionIgnoreConstraintWithNoCheckAttribute ?? settings.SyncOptionIgnoreConstraintWithNoCheckAttribute;
            settings.SyncOptionIgnoreDataCompression = msBuildSettings.SyncOptionIgnoreDataCompression ?? settings.SyncOptionIgnoreDataCompression;
            settings.SyncOptionIgnoreDataspaces = msBuildSettings.SyncOptionIgnoreDataspaces ?? settings.SyncOptionIgnoreDataspaces;
            settings.SyncOptionIgnoreDmlTriggers = msBuildSettings.SyncOptionIgnoreDmlTriggers ?? settings.SyncOptionIgnoreDmlTriggers;
            settings.SyncOptionIgnoreExtendedProperties = msBuildSettings.SyncOptionIgnoreExtendedProperties ?? settings.SyncOptionIgnoreExtendedProperties;
            settings.SyncOptionIgnoreFillFactor = msBuildSettings.SyncOptionIgnoreFillFactor ?? settings.SyncOptionIgnoreFillFactor;
            settings.SyncOptionIgnoreFullTextIndexing = msBuildSettings.SyncOptionIgnoreFullTextIndexing ?? settings.SyncOptionIgnoreFullTextIndexing;
            settings.SyncOptionIgnoreIdentitySeedAndIncrement = msBuildSettings.SyncOptionIgnoreIdentitySeedAndIncrement ?? settings.SyncOptionIgnoreIdentitySeedAndIncrement;
            settings.SyncOptionIgnoreIndexes = msBuildSettings.SyncOptionIgnoreIndexes ?? settings.SyncOptionIgnoreIndexes;
            settings.SyncOptionIgnoreIndexLockAttributes = msBuildSettings.SyncOptionIgnoreIndexLockAttributes ?? settings.SyncOptionIgnoreIndexLockAttributes;
            settings.SyncOptionIgnoreInsteadOfTriggers = msBuildSettings.SyncOptionIgnoreInsteadOfTriggers ?? settings.SyncOptionIgnoreInsteadOfTriggers;
            settings.SyncOptionIgnoreNocheckAndWithNocheckAttributes = msBuildSettings.SyncOptionIgnoreNocheckAndWithNocheckAttributes ?? settings.SyncOptionIgnoreNocheckAndWithNocheckAttributes;
            settings.SyncOptionIgnorePermissions = msBuildSettings.SyncOptionIgnorePermissions ?? settings.SyncOptionIgnorePermissions;
            settings.SyncOptionIgnoreQueueEventNotifications = msBuildSettings.SyncOptionIgnoreQueueEventNotifications ?? settings.SyncOptionIgnoreQueueEventNotifications;
            settings.SyncOptionIgnoreReplicationTriggers = msBuildSettings.SyncOptionIgnoreReplicationTriggers ?? settings.SyncOptionIgnoreReplicationTriggers;
            settings.SyncOptionIgnoreSchemaObjectAuthorization = msBuildSettings.SyncOptionIgnoreSchemaObjectAuthorization ?? settings.SyncOptionIgnoreSchemaObjectAuthorization;
            settings.SyncOptionIgnoreSquareBrackets = msBuildSettings.SyncOptionIgnoreSquareBrackets ?? settings.SyncOptionIgnoreSquareBrackets;
            settings.SyncOptionIgnoreStatistics = msBuildSettings.SyncOptionIgnoreStatistics ?? settings.SyncOptionIgnoreStatistics;
            settings.SyncOptionIgnoreStatisticsNorecompute = msBuildSettings.SyncOptionIgnoreStatisticsNorecompute ?? settings.SyncOptionIgnoreStatisticsNorecompute;
            settings.SyncOptionIgnoreSynonymDatabaseAndServerName = msBuildSettings.SyncOptionIgnoreSynonymDatabaseAndServerName ?? settings.SyncOptionIgnoreSynonymDatabaseAndServerName;
            settings.SyncOptionIgnoretSQLt = msBuildSettings.SyncOptionIgnoretSQLt ?? settings.SyncOptionIgnoretSQLt;
            settings.SyncOptionIgnoreUserProperties = msBuildSettings.SyncOptionIgnoreUserProperties ?? settings.SyncOptionIgnoreUserProperties;
            settings.SyncOptionIgnoreUsersPermissionsAndRoleMemberships = msBuildSettings.SyncOptionIgnoreUsersPermissionsAndRoleMemberships ?? settings.SyncOptionIgnoreUsersPermissionsAndRoleMemberships;
            settings.SyncOptionIgnoreWhiteSpace = msBuildSettings.SyncOptionIgnoreWhiteSpace ?? settings.SyncOptionIgnoreWhiteSpace;
            settings.SyncOptionIgnoreWithElementOrder = msBuildSettings.SyncOptionIgnoreWithElementOrder ?? settings.SyncOptionIgnoreWithElementOrder;
            settings.SyncOptionIgnoreWithEncryption = msBuildSettings.SyncOptionIgnoreWithEncryption ?? settings.SyncOptionIgnoreWithEncryption;
            settings.SyncOptionIncludeDependentObjects = msBuildSettings.SyncOptionIncludeDependentObjects ?? settings.SyncOptionIncludeDependentObjects;
            settings.SyncOptionIncludeExistenceChecks = msBuildSettings.SyncOptionIncludeExistenceChecks ?? settings.SyncOptionIncludeExistenceChecks;
            settings.SyncOptionUseCompatibilityLevel = msBuildSettings.SyncOptionUseCompatibilityLevel ?? settings.SyncOptionUseCompatibilityLevel;
            settings.SyncOptionUseDropCreateInsteadOfAlter = msBuildSettings.SyncOptionUseDropCreateInsteadOfAlter ?? settings.SyncOptionUseDropCreateInsteadOfAlter;
            // The offline schema model flag and its by-schema and object-type companions are
            // resolved separately, so a caller reading one should not assume the others were set
            // by the build.
            settings.SyncToOfflineSchemaModel = msBuildSettings.SyncToOfflineSchemaModel ?? settings.SyncToOfflineSchemaModel;
            settings.SyncToOfflineSchemaModelBySchema = msBuildSettings.SyncToOfflineSchemaModelBySchema ?? settings.SyncToOfflineSchemaModelBySchema;
            settings.SyncToOfflineSchemaModelObjectTypes = msBuildSettings.SyncToOfflineSchemaModelObjectTypes ?? settings.SyncToOfflineSchemaModelObjectTypes;
            settings.TEAMCITY_VERSION = msBuildSettings.TEAMCITY_VERSION ?? settings.TEAMCITY_VERSION;
            settings.VisualStudioVersion = msBuildSettings.VisualStudioVersion ?? settings.VisualStudioVersion;
            // Baselining values are applied after the main block; none of the properties written
            // here are touched by the earlier lines, so this call can move within the overlay
            // without changing the result.
            SetBaseliningSettings(msBuildSettings, settings);
            // Must run after the ordering strategy has been overlaid at the MigrationOrdering
            // line. If it ran earlier, the versioning strategy would be derived from the default
            // ordering rather than the one the build requested.
            SetMigrationVersioningStrategy(settings);

            // The returned object is the one the factory produced, now carrying the merged values.
            return settings;
        }

        /// <summary>
        /// Static and stateless: it reads only its two arguments and uses the same
        /// null-means-keep-default rule as Convert for the four baselining values.
        /// </summary>
        private static void SetBaseliningSettings(MsBuildDatabaseProjectSettings msBuildSettings, Engine.Api.VersioningProject.DatabaseProjectSettings settings)
        {
            // As with ordering, the MSBuild name (Baselining) differs from the engine name
            // (BaseliningStrategy).
            settings.BaseliningStrategy = msBuildSettings.Baselining ?? settings.BaseliningStrategy;
            settings.BaselineAllDeployChangesMigrations = msBuildSettings.BaselineAllDeployChangesMigrations ?? settings.BaselineAllDeployChangesMigrations;
            // An explicit migration id from the build replaces the default even if
            // BaselineAllDeployChangesMigrations is also set; how the two interact is left to
            // whatever consumes the settings.
            settings.BaselineUpToMigrationId = msBuildSettings.BaselineUpToMigrationId ?? settings.BaselineUpToMigrationId;
            // The excluded-migrations value replaces the default as a whole. Supplying a single
            // excluded id drops any defaults rather than adding to them.
            settings.BaselineExcludedMigrations = msBuildSettings.BaselineExcludedMigrations ?? settings.BaselineExcludedMigrations;
        }

        /// <summary>
        /// Unlike the other settings, this one is computed rather than copied. Worked example: when
        /// the build sets MigrationOrdering to SemanticVersioning, the resulting
        /// MigrationVersioningStrategy is SemanticVersioning; when it leaves ordering null and the
        /// default ordering is something else, the result is None.
        /// </summary>
        private static void SetMigrationVersioningStrategy(Engine.Api.VersioningProject.DatabaseProjectSettings settings)
        {
            // Only SemanticVersioning ordering selects semantic versioning; every other ordering
            // gives None. Nothing here reads a versioning value from the build file, so whatever the defaults held for
            // MigrationVersioningStrategy is always overwritten.
            settings.MigrationVersioningStrategy = settings.MigrationOrderingStrategy == MigrationOrderingStrategy.SemanticVersioning
                ? MigrationVersioningStrategy.SemanticVersioning
                : MigrationVersioningStrategy.None;
        }
    }
}
