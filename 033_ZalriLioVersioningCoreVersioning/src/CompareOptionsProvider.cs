/*
 * Builds the settings that the schema and data comparison engines run with, mostly by copying each
 * boolean in a project's DatabaseProjectSettings onto one named engine option. A project's option
 * set is built in three steps: ConfigureSqlCompareSdk starts from the engine defaults and fixes
 * what counts as a difference, ConfigureSqlScriptGeneration adds how change scripts are written,
 * and a check of pending changes may then force existence checks on. ConfigureOfflineModelSync and
 * ConfigureDataCompare are separate entry points. Every option is written through one of two
 * private _setOption overloads, which pass the updated collection back by reference.
 */
using System.Collections.Generic;
using System.Linq;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.SqlCompare;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ComparisonOptions = ReadyRoll.Comparison.Facade.ComparisonOptions;
using DataComparisonOptions = ReadyRoll.Comparison.Facade.DataComparisonOptions;

namespace ZalriLio.Versioning.Core.VersioningProjectSqlCompare
{
    public static class CompareOptionsProvider
    {
        /// <summary>
        /// Overload for callers with no pending changes. With an empty sequence the existence-check
        /// override below never fires, so the result depends on the project settings alone.
        /// </summary>
        public static IComparisonOptions CreateCompareOptionsForProject(IDatabaseProject databaseProject)
        {
            return CreateCompareOptionsForProject(databaseProject, Enumerable.Empty<IPendingChange>());
        }

        /// <summary>
        /// Produces the full option set for a project. includedChanges is only scanned when the
        /// project setting leaves existence checks off.
        /// </summary>
        public static IComparisonOptions CreateCompareOptionsForProject(IDatabaseProject databaseProject, IEnumerable<IPendingChange> includedChanges)
        {
            // Comparison options come first and script options are added on top of them. Both
            // steps work on the same variable, which ConfigureSqlScriptGeneration may replace
            // through its ref parameter.
            var compareOptions = ConfigureSqlCompareSdk(databaseProject.Settings, databaseProject.SqlDsp);
            ConfigureSqlScriptGeneration(ref compareOptions, databaseProject.Settings);

            // When the setting is on, ConfigureSqlScriptGeneration has already set
            // ObjectExistenceChecks to true, so there is no need to scan the changes.
            if (!databaseProject.Settings.SyncOptionIncludeExistenceChecks)
            {
                // A change counts only if it is selected, its object is under deploy-changes
                // control, and its action is DeleteFromProject. For example, one selected
                // DeleteFromProject change on such an object is enough. The same change left
                // unselected is ignored.
                var hasDropChangesToCriticalObjects =
                    includedChanges.Any(c => c.Selected && c.IsObjectUnderDeployChangesControl && c.Action == ChangeAction.DeleteFromProject);

                if (hasDropChangesToCriticalObjects)
                {
                    // This must run after ConfigureSqlScriptGeneration, which would otherwise
                    // reset ObjectExistenceChecks to the project setting of false.
                    CompareOptionsHelpers.SetOption(ref compareOptions, ComparisonOptions.ObjectExistenceChecks, true);
                }
            }

            return compareOptions;
        }
        
        /// <summary>
        /// Configure an <see cref="IComparisonOptions"/> for generating an offline change model with SQL Compare engine
        /// </summary>
        /// <param name="options">An existing <see cref="IComparisonOptions"/> that should be updated with the specific values for a model sync</param>
        public static IComparisonOptions ConfigureOfflineModelSync(IComparisonOptions options)
        {
            // These will, apparently, be ignored - but just in case...
            _setOption(ref options, ComparisonOptions.NoTransactions, true);
            _setOption(ref options, ComparisonOptions.NoErrorHandling, true);
            _setOption(ref options, ComparisonOptions.DoNotOutputCommentHeader, true);

            // We don't want to include dependencies
            _setOption(ref options, ComparisonOptions.IncludeDependencies, false);

            // Unlike ConfigureSqlScriptGeneration, this value is fixed to false and does not read
            // the project setting.
            _setOption(ref options, ComparisonOptions.DropAndCreateInsteadOfAlter, false);

            // Object existance checks (IF EXISTS let_me_drop_this) should not be a part of this model
            _setOption(ref options, ComparisonOptions.ObjectExistenceChecks, false);

            // DDL triggers should not be included
            _setOption(ref options, ComparisonOptions.DisableAndReenableDdlTriggers, false);

            // This should be enabled for any deployment with SQL Server 2008 or later
            _setOption(ref options, ComparisonOptions.SeparateTriggers, true);

            // Do NOT throw on parse failures
            _setOption(ref options, ComparisonOptions.ThrowOnFileParseFailed, false);

            // options was passed by value, so a replacement made through the ref calls above
            // reaches the caller only through this return value. Callers should use the result,
            // not the argument they passed in.
            return options;
        }

        /// <summary>
        /// Edits three suboption groups in turn: SQL output, mapping and comparison. Each group is
        /// read from its property, changed, and written back before the next group starts.
        /// </summary>
        public static IDataComparisonOptions ConfigureDataCompare(DatabaseProjectSettings settings)
        {
            // Starts from the library's defaults for the given name, so any option not set below
            // keeps its default value.
            var dataCompareOptions = DataComparisonOptions.DefaultFor("ReadyRoll DbSync");

            var syncSqlOptionsCollection = dataCompareOptions.SqlOptions;

            // Transactions are always left out of the data script, whatever the settings say. The
            // other SQL options follow the project's data-sync settings one to one.
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.DontUseTransactions, true);
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.DisableKeys, settings.SyncDataOptionDisableForeignKeys);
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.DropConstraintsAndIndexes, settings.SyncDataOptionDropKeysIndexesAndConstraints);
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.DisableTriggers, settings.SyncDataOptionDisableDmlTriggers);
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.DdlTriggerDisable, settings.SyncDataOptionDisableDdlTriggers);
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.DontOutputComments, settings.SyncDataOptionDontIncludeCommentsInScript);
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.ReseedIdentity, settings.SyncDataOptionReseedIdentityColumns);
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.SkipFkChecks, settings.SyncDataOptionSkipIntegrityChecksForForeignKeys);
            _setOption(ref syncSqlOptionsCollection, DataComparisonOptions.Sql.TransportClrBinary, settings.SyncDataOptionTransportClrDataTypesAsBinary);

            // The collection only changes through the values that Add and Remove return, so it has
            // to be assigned back. Without this line the SQL options set above would never reach
            // dataCompareOptions.
            dataCompareOptions.SqlOptions = syncSqlOptionsCollection;

            var syncMappingOptionsCollection = dataCompareOptions.MappingOptions;

            _setOption(ref syncMappingOptionsCollection, DataComparisonOptions.Mapping.IncludeTimestamps, settings.SyncDataOptionIncludeTimestampColumns);
            // Indexed views and underscore-insensitive matching are always off for mapping,
            // regardless of the settings.
            _setOption(ref syncMappingOptionsCollection, DataComparisonOptions.Mapping.IncludeIndexedViews, false);
            _setOption(ref syncMappingOptionsCollection, DataComparisonOptions.Mapping.CaseSensitiveObjectDefinition, settings.SyncDataOptionCaseSensitiveObjectDefinition);
            _setOption(ref syncMappingOptionsCollection, DataComparisonOptions.Mapping.IgnoreUnderscores, false);

            // Written back for the same reason as the SQL options above.
            dataCompareOptions.MappingOptions = syncMappingOptionsCollection;

            var syncComparisonOptionsCollection = dataCompareOptions.ComparisonOptions;

            _setOption(ref syncComparisonOptionsCollection, DataComparisonOptions.Comparison.ForceBinaryCollation, settings.SyncDataOptionForceBinaryCollation);
            _setOption(ref syncComparisonOptionsCollection, DataComparisonOptions.Comparison.TrimTrailingSpaces, settings.SyncDataOptionTrimTrailingSpaces);
            _setOption(ref syncComparisonOptionsCollection, DataComparisonOptions.Comparison.CompressTemporaryFiles, settings.SyncDataOptionCompressTemporaryFiles);
            _setOption(ref syncComparisonOptionsCollection, DataComparisonOptions.Comparison.TreatEmptyStringAsNull, settings.SyncDataOptionTreatEmptyStringAsNull);
            _setOption(ref syncComparisonOptionsCollection, DataComparisonOptions.Comparison.UseChecksumComparison, settings.SyncDataOptionUseChecksumComparison);
            _setOption(ref syncComparisonOptionsCollection, DataComparisonOptions.Comparison.UseFullPrecisionForComparison, settings.SyncDataOptionUseMaxPrecisionForFloatComparison);

            // Written back last, so the returned object carries all three edited groups.
            dataCompareOptions.ComparisonOptions = syncComparisonOptionsCollection;

            return dataCompareOptions;
        }

        /// <summary>
        /// Sets what the schema comparison treats as a difference. Each call overwrites one option
        /// on ComparisonOptions.Default, so any option not named here keeps the engine default.
        /// </summary>
        public static IComparisonOptions ConfigureSqlCompareSdk(DatabaseProjectSettings settings, SqlDsp sqlDsp)
        {
            IComparisonOptions optionsCollection = ComparisonOptions.Default;

            _setOption(ref optionsCollection, ComparisonOptions.IgnoreExtendedProperties, settings.SyncOptionIgnoreExtendedProperties);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreComments, settings.SyncOptionIgnoreCommentsInBodies);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreQuotedIdentifiersAndAnsiNullSettings, settings.SyncOptionIgnoreAnsiOptions);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreCollations, settings.SyncOptionIgnoreCollations);
            // This is the only inverted mapping in this method. The setting names what to ignore,
            // while the engine option names what to enforce. So SyncOptionIgnoreColumnsOrder set
            // to true gives ForceColumnOrder false.
            _setOption(ref optionsCollection, ComparisonOptions.ForceColumnOrder, !settings.SyncOptionIgnoreColumnsOrder);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreTriggers, settings.SyncOptionIgnoreDmlTriggers);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreInsteadOfTriggers, settings.SyncOptionIgnoreInsteadOfTriggers);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreBindings, settings.SyncOptionIgnoreBindings);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreQueueEventNotifications, settings.SyncOptionIgnoreQueueEventNotifications);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreSquareBrackets, settings.SyncOptionIgnoreSquareBrackets);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreWithElementOrder, settings.SyncOptionIgnoreWithElementOrder);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreWithEncryption, settings.SyncOptionIgnoreWithEncryption);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreFileGroups, settings.SyncOptionIgnoreDataspaces);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreNotForReplication, settings.SyncOptionIgnoreConstraintNotForReplicationAttribute);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreFillFactor, settings.SyncOptionIgnoreFillFactor);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreIndexLockProperties, settings.SyncOptionIgnoreIndexLockAttributes);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreStatistics, settings.SyncOptionIgnoreStatistics);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreSchemaObjectAuthorization, settings.SyncOptionIgnoreSchemaObjectAuthorization);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreStatisticsNorecompute, settings.SyncOptionIgnoreStatisticsNorecompute);
            _setOption(ref optionsCollection, ComparisonOptions.ConsiderNextFilegroupInPartitionSchemes, settings.SyncOptionConsiderNextFilegroupInPartitionSchemes);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreIndexes, settings.SyncOptionIgnoreIndexes);
            _setOption(ref optionsCollection, ComparisonOptions.IgnorePermissions, settings.SyncOptionIgnorePermissions);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreWithNocheck, settings.SyncOptionIgnoreConstraintWithNoCheckAttribute);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreNocheckAndWithNocheck, settings.SyncOptionIgnoreNocheckAndWithNocheckAttributes);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreIdentitySeedAndIncrement, settings.SyncOptionIgnoreIdentitySeedAndIncrement);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreDataCompression, settings.SyncOptionIgnoreDataCompression);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreDatabaseAndServerName, settings.SyncOptionIgnoreSynonymDatabaseAndServerName);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreTSqlT, settings.SyncOptionIgnoretSQLt);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreUserProperties, settings.SyncOptionIgnoreUserProperties);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreUsers, settings.SyncOptionIgnoreUsersPermissionsAndRoleMemberships);
            _setOption(ref optionsCollection, ComparisonOptions.AddWithEncryption, settings.SyncOptionAddWithEncryption);
            _setOption(ref optionsCollection, ComparisonOptions.DecryptPost2KEncryptedObjects, settings.SyncOptionDecryptEncryptedObjects);
            _setOption(ref optionsCollection, ComparisonOptions.UseCompatibilityLevel, settings.SyncOptionUseCompatibilityLevel);

            // These seven options are fixed to false regardless of the settings. Constraint names,
            // system-named constraint names, keys, certificates, checks, identity properties and
            // trigger order are therefore always compared.
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreConstraintNames, false);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreSystemNamedConstraintNames, false);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreKeys, false);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreCertificatesAndCryptoKeys, false);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreChecks, false);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreIdentityProperties, false);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreTriggerOrder, false);
            // From here the options follow the project settings again.
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreFullTextIndexing, settings.SyncOptionIgnoreFullTextIndexing);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreReplicationTriggers, settings.SyncOptionIgnoreReplicationTriggers);
            _setOption(ref optionsCollection, ComparisonOptions.IgnoreWhiteSpace, settings.SyncOptionIgnoreWhiteSpace);
            _setOption(ref optionsCollection, ComparisonOptions.CaseSensitiveObjectDefinition, settings.SyncOptionCaseSensitiveObjectDefinition);

            // Deployment logging is always turned off for option sets built here.
            _setOption(ref optionsCollection, ComparisonOptions.NoDeploymentLogging, true);

            return optionsCollection;
        }

        /// <summary>
        /// Adds the script-writing options to an existing option set and overwrites any earlier
        /// value of the eight options it touches. It takes options by ref so that a replaced
        /// instance reaches the caller.
        /// </summary>
        public static void ConfigureSqlScriptGeneration(ref IComparisonOptions options, DatabaseProjectSettings settings)
        {
            // Transactions, error handling and the comment header are always left out of the
            // generated script. These are the same fixed values that ConfigureOfflineModelSync
            // uses.
            _setOption(ref options, ComparisonOptions.NoTransactions, true);
            _setOption(ref options, ComparisonOptions.NoErrorHandling, true);
            _setOption(ref options, ComparisonOptions.DoNotOutputCommentHeader, true);
            
            // These four options follow the project settings. ObjectExistenceChecks is one of
            // them, and CreateCompareOptionsForProject may later force it to true.
            _setOption(ref options, ComparisonOptions.IncludeDependencies, settings.SyncOptionIncludeDependentObjects);
            _setOption(ref options, ComparisonOptions.DropAndCreateInsteadOfAlter, settings.SyncOptionUseDropCreateInsteadOfAlter);
            _setOption(ref options, ComparisonOptions.ObjectExistenceChecks, settings.SyncOptionIncludeExistenceChecks);
            _setOption(ref options, ComparisonOptions.DisableAndReenableDdlTriggers, settings.SyncOptionDisableDdlTriggers);
            // No USE statement is written into the script, whatever the settings say.
            _setOption(ref options, ComparisonOptions.AddDatabaseUseStatement, false);
        }

        /// <summary>
        /// The helper receives the collection by ref and can replace it. Any replacement flows back
        /// to the caller's variable.
        /// </summary>
        private static void _setOption(ref IComparisonOptions optionsCollection, IComparisonOptions option, bool newState)
        {
            CompareOptionsHelpers.SetOption(ref optionsCollection, option, newState);
        }

        /// <summary>
        /// Data suboptions are edited through Add and Remove: true adds the option and false
        /// removes it. For example, DisableKeys with newState false removes it from the SQL
        /// options.
        /// </summary>
        private static void _setOption(ref IDataComparisonSuboptions optionsCollection, IDataComparisonSuboptions option, bool newState)
        {
            // The returned collection is written back into the ref parameter, because the result
            // of Add or Remove is what carries the change.
            optionsCollection = newState ? optionsCollection.Add(option) : optionsCollection.Remove(option);
        }
    }
}
