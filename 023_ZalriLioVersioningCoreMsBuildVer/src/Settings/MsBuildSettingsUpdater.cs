/*
 * Writes DatabaseProjectSettings back into an MSBuild project file as properties while keeping the
 * file minimal. A property is written only when its value is non-empty and differs from the
 * default. An existing property is removed when its value becomes empty or returns to the default.
 * The defaults are captured once at construction, and one flag threaded through every
 * UpdateSetting call records whether anything changed. Only when that flag ends true are the
 * legacy properties named by the handlers removed and the project saved, so an update that changes
 * nothing leaves the file untouched.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Build.Evaluation;

using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	internal sealed class MsBuildSettingsUpdater : IMsBuildSettingsUpdater, ISettingsUpdater
	{
		/// <summary>
		/// Taken from the factory once in the constructor, so every update made by this instance
		/// compares against the same default values.
		/// </summary>
		private readonly DatabaseProjectSettings _defaultSettings;
		private readonly IMsBuildProjectLocator _projectLocator;
		private readonly IMsBuildProjectSaver _projectSaver;
		/// <summary>
		/// The PropertiesToRemoveOnUpdate list of every handler is consulted on save; the loader
		/// receives the same kind of collection, so a handler that migrates a property on load can
		/// have it dropped here.
		/// </summary>
		private readonly IReadOnlyCollection<ILegacyPropertyHandler> _legacyPropertyHandlers;

		public MsBuildSettingsUpdater(
			IMsBuildProjectLocator projectLocator,
			IMsBuildProjectSaver projectSaver,
			IDefaultSettingsFactory defaultSettingsFactory,
			IReadOnlyCollection<ILegacyPropertyHandler> legacyPropertyHandlers
		)
		{
			_projectLocator = projectLocator;
			_projectSaver = projectSaver;
			_legacyPropertyHandlers = legacyPropertyHandlers;
			_defaultSettings = defaultSettingsFactory.GetDefaultSettings();
		}

		/// <summary>
		/// filePath is resolved through the locator on each call. The settings object is only read
		/// while properties are written, but its MigrationVersioningStrategy is overwritten below.
		/// </summary>
		public void UpdateSettings(DatabaseProjectSettings settings, string filePath)
		{
			// Starts false and can only be set to true by UpdateSetting, never back, so a single
			// change anywhere forces the save.
			var anySettingUpdated = false;

			var msbuildProj = _projectLocator.GetMsBuildProjectFromPath(filePath);
			UpdateAllSettings(settings, msbuildProj, ref anySettingUpdated);

			// Derived on the caller's object after the properties are written, whether or not
			// anything changed. SemanticVersioning ordering yields SemanticVersioning versioning,
			// and every other ordering yields None. This value is not one of the properties
			// written to the file.
			settings.MigrationVersioningStrategy = settings.MigrationOrderingStrategy ==
												   MigrationOrderingStrategy.SemanticVersioning
				? MigrationVersioningStrategy.SemanticVersioning
				: MigrationVersioningStrategy.None;

			// Nothing differed from the file, so legacy properties stay in place and the file is
			// not saved.
			if (!anySettingUpdated)
			{
				return;
			}

			// Legacy removal happens only on a real update and before saving, so the removals are
			// persisted by the same save.
			RemoveLegacySettings(msbuildProj);

			_projectSaver.Save(msbuildProj);
		}

		/// <summary>
		/// Each call compares one setting with the project and with its default; the calls share
		/// only the project and the change flag. Property names are either literal strings or
		/// nameof a settings member, so a literal name can differ from the member it writes, as
		/// ExcludeObjectsFromSync does for ExcludedObjectsFromSyncString.
		/// </summary>
		private void UpdateAllSettings(DatabaseProjectSettings settings, Project msbuildProj, ref bool anySettingUpdated)
		{
			// common sync-specific settings
			UpdateSetting(msbuildProj, "ExcludeObjectsFromSync",
				settings.ExcludedObjectsFromSyncString, _defaultSettings.ExcludedObjectsFromSyncString,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, "IncludeObjectsInDataSync",
				settings.IncludeObjectsInDataSyncString, _defaultSettings.IncludeObjectsInDataSyncString,
				ref anySettingUpdated);

			//migration specific settings
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.DeployChangesInitialImportDone),
				settings.DeployChangesInitialImportDone,
				_defaultSettings.DeployChangesInitialImportDone, ref anySettingUpdated);
			UpdateSetting(msbuildProj, "DeployChangesExecutionOrder",
				settings.DeployChangesExecutionOrderString, _defaultSettings.DeployChangesExecutionOrderString,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.BaselineUpToMigrationId),
				settings.BaselineUpToMigrationId, _defaultSettings.BaselineUpToMigrationId, ref anySettingUpdated);
			// Strategies are compared and stored as the enum member names from ToString, so a
			// strategy whose name equals the default's name removes the property instead of
			// writing it.
			UpdateSetting(msbuildProj, "MigrationOrdering",
				settings.MigrationOrderingStrategy.ToString(), _defaultSettings.MigrationOrderingStrategy.ToString(),
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, "Baselining",
				settings.BaseliningStrategy.ToString(), _defaultSettings.BaseliningStrategy.ToString(),
				ref anySettingUpdated);

			// Data Service Project Settings
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.DSP), settings.DSP, _defaultSettings.DSP,
				ref anySettingUpdated);

			// script loading settings
			UpdateSetting(msbuildProj, "AdditionalScriptFolders",
				settings.AdditionalScriptFoldersString,
				_defaultSettings.AdditionalScriptFoldersString, ref anySettingUpdated);

			// Managedata additional settings
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncToOfflineSchemaModel),
				settings.SyncToOfflineSchemaModel,
				_defaultSettings.SyncToOfflineSchemaModel, ref anySettingUpdated);

			// Programmable objects deployment action
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.DeployChangesForProgrammableObjects),
				settings.DeployChangesForProgrammableObjects.ToString(),
				_defaultSettings.DeployChangesForProgrammableObjects.ToString(), ref anySettingUpdated);

			// data deployment objects
			UpdateSetting(msbuildProj, "ExcludeObjectsFromImport",
				settings.ExcludeObjectsFromImportString, _defaultSettings.ExcludeObjectsFromImportString,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, "IncludeObjectsInDataSync",
				settings.IncludeObjectsInDataSyncString, _defaultSettings.IncludeObjectsInDataSyncString,
				ref anySettingUpdated);

			// The SyncOption properties are each named with nameof of the settings member.
			// Renaming a member therefore renames the MSBuild property it reads and writes, and a
			// property already stored under the old name is no longer compared or removed.
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreExtendedProperties),
				settings.SyncOptionIgnoreExtendedProperties, _defaultSettings.SyncOptionIgnoreExtendedProperties,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreCommentsInBodies),
				settings.SyncOptionIgnoreCommentsInBodies, _defaultSettings.SyncOptionIgnoreCommentsInBodies,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreAnsiOptions),
				settings.SyncOptionIgnoreAnsiOptions, _defaultSettings.SyncOptionIgnoreAnsiOptions,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreCollations),
				settings.SyncOptionIgnoreCollations, _defaultSettings.SyncOptionIgnoreCollations,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreColumnsOrder),
				settings.SyncOptionIgnoreColumnsOrder, _defaultSettings.SyncOptionIgnoreColumnsOrder,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreWhiteSpace),
				settings.SyncOptionIgnoreWhiteSpace, _defaultSettings.SyncOptionIgnoreWhiteSpace,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreSynonymDatabaseAndServerName),
				settings.SyncOptionIgnoreSynonymDatabaseAndServerName,
				_defaultSettings.SyncOptionIgnoreSynonymDatabaseAndServerName, ref anySettingUpdated);
			// The property name is the member name exactly as spelled, SyncOptionIgnoretSQLt,
			// because nameof supplies it.
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoretSQLt),
				settings.SyncOptionIgnoretSQLt, _defaultSettings.SyncOptionIgnoretSQLt, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreDmlTriggers),
				settings.SyncOptionIgnoreDmlTriggers, _defaultSettings.SyncOptionIgnoreDmlTriggers,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreInsteadOfTriggers),
				settings.SyncOptionIgnoreInsteadOfTriggers, _defaultSettings.SyncOptionIgnoreInsteadOfTriggers,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreBindings),
				settings.SyncOptionIgnoreBindings, _defaultSettings.SyncOptionIgnoreBindings, ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreQueueEventNotifications),
				settings.SyncOptionIgnoreQueueEventNotifications,
				_defaultSettings.SyncOptionIgnoreQueueEventNotifications, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreSquareBrackets),
				settings.SyncOptionIgnoreSquareBrackets, _defaultSettings.SyncOptionIgnoreSquareBrackets,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreWithElementOrder),
				settings.SyncOptionIgnoreWithElementOrder, _defaultSettings.SyncOptionIgnoreWithElementOrder,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreWithEncryption),
				settings.SyncOptionIgnoreWithEncryption, _defaultSettings.SyncOptionIgnoreWithEncryption,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreDataspaces),
				settings.SyncOptionIgnoreDataspaces, _defaultSettings.SyncOptionIgnoreDataspaces,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreConstraintNotForReplicationAttribute),
				settings.SyncOptionIgnoreConstraintNotForReplicationAttribute,
				_defaultSettings.SyncOptionIgnoreConstraintNotForReplicationAttribute, ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreReplicationTriggers),
				settings.SyncOptionIgnoreReplicationTriggers,
				_defaultSettings.SyncOptionIgnoreReplicationTriggers, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreFillFactor),
				settings.SyncOptionIgnoreFillFactor, _defaultSettings.SyncOptionIgnoreFillFactor,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreIndexLockAttributes),
				settings.SyncOptionIgnoreIndexLockAttributes,
				_defaultSettings.SyncOptionIgnoreIndexLockAttributes, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreStatistics),
				settings.SyncOptionIgnoreStatistics, _defaultSettings.SyncOptionIgnoreStatistics,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreSchemaObjectAuthorization),
				settings.SyncOptionIgnoreSchemaObjectAuthorization,
				_defaultSettings.SyncOptionIgnoreSchemaObjectAuthorization, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreStatisticsNorecompute),
				settings.SyncOptionIgnoreStatisticsNorecompute,
				_defaultSettings.SyncOptionIgnoreStatisticsNorecompute, ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionConsiderNextFilegroupInPartitionSchemes),
				settings.SyncOptionConsiderNextFilegroupInPartitionSchemes,
				_defaultSettings.SyncOptionConsiderNextFilegroupInPartitionSchemes, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnorePermissions),
				settings.SyncOptionIgnorePermissions, _defaultSettings.SyncOptionIgnorePermissions,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreConstraintWithNoCheckAttribute),
				settings.SyncOptionIgnoreConstraintWithNoCheckAttribute,
				_defaultSettings.SyncOptionIgnoreConstraintWithNoCheckAttribute, ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreNocheckAndWithNocheckAttributes),
				settings.SyncOptionIgnoreNocheckAndWithNocheckAttributes,
				_defaultSettings.SyncOptionIgnoreNocheckAndWithNocheckAttributes, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreIndexes),
				settings.SyncOptionIgnoreIndexes, _defaultSettings.SyncOptionIgnoreIndexes, ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreIdentitySeedAndIncrement),
				settings.SyncOptionIgnoreIdentitySeedAndIncrement,
				_defaultSettings.SyncOptionIgnoreIdentitySeedAndIncrement, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreDataCompression),
				settings.SyncOptionIgnoreDataCompression, _defaultSettings.SyncOptionIgnoreDataCompression,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreFullTextIndexing),
				settings.SyncOptionIgnoreFullTextIndexing, _defaultSettings.SyncOptionIgnoreFullTextIndexing,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIgnoreUserProperties),
				settings.SyncOptionIgnoreUserProperties, _defaultSettings.SyncOptionIgnoreUserProperties,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionIgnoreUsersPermissionsAndRoleMemberships),
				settings.SyncOptionIgnoreUsersPermissionsAndRoleMemberships,
				_defaultSettings.SyncOptionIgnoreUsersPermissionsAndRoleMemberships, ref anySettingUpdated);
			// The remaining options follow the same remove-at-default rule, so turning one back to
			// its default deletes its property instead of writing the default explicitly.
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionAddWithEncryption),
				settings.SyncOptionAddWithEncryption, _defaultSettings.SyncOptionAddWithEncryption,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionDecryptEncryptedObjects),
				settings.SyncOptionDecryptEncryptedObjects,
				_defaultSettings.SyncOptionDecryptEncryptedObjects, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionUseCompatibilityLevel),
				settings.SyncOptionUseCompatibilityLevel, _defaultSettings.SyncOptionUseCompatibilityLevel,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIncludeDependentObjects),
				settings.SyncOptionIncludeDependentObjects, _defaultSettings.SyncOptionIncludeDependentObjects,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionIncludeExistenceChecks),
				settings.SyncOptionIncludeExistenceChecks, _defaultSettings.SyncOptionIncludeExistenceChecks,
				ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionUseDropCreateInsteadOfAlter),
				settings.SyncOptionUseDropCreateInsteadOfAlter,
				_defaultSettings.SyncOptionUseDropCreateInsteadOfAlter, ref anySettingUpdated);
			UpdateSetting(msbuildProj, nameof(DatabaseProjectSettings.SyncOptionDisableDdlTriggers),
				settings.SyncOptionDisableDdlTriggers, _defaultSettings.SyncOptionDisableDdlTriggers,
				ref anySettingUpdated);
			// A new setting needs another call here with the same project and flag; without one,
			// changes to that member never reach the file and never trigger a save.
			UpdateSetting(msbuildProj,
				nameof(DatabaseProjectSettings.SyncOptionCaseSensitiveObjectDefinition),
				settings.SyncOptionCaseSensitiveObjectDefinition,
				_defaultSettings.SyncOptionCaseSensitiveObjectDefinition, ref anySettingUpdated);
		}

		/// <summary>
		/// Runs only after some setting changed. Names from all handlers are looked up in the
		/// project, and GetProperty yields null for names that are not defined. The filter drops
		/// those nulls, so only properties actually present are removed.
		/// </summary>
		private void RemoveLegacySettings(Project msbuildProj)
		{
			var legacyPropertiesToDelete = _legacyPropertyHandlers
				.SelectMany(x => x.PropertiesToRemoveOnUpdate)
				.Select(msbuildProj.GetProperty)
				.Where(x => x?.EvaluatedValue != null);

			foreach (var property in legacyPropertiesToDelete)
			{
				msbuildProj.RemoveProperty(property);
			}
		}

		/// <summary>
		/// Decides, for each property, whether to leave it, remove it or set it. Suppose the
		/// default is False. If the file holds True and the value is False, the property is removed
		/// and the flag is set. If there is no property and the value is False, nothing happens. If
		/// there is no property and the value is True, the property is set and the flag is set. A
		/// missing property with a null value matches on the first check and also changes nothing.
		/// </summary>
		private static void UpdateSetting(Project msbuildProj, string settingName, string settingValue,
			string settingDefaultValue, ref bool settingUpdated)
		{
			var prop = msbuildProj.GetProperty(settingName);

			// The check uses the evaluated value with ordinal, case-sensitive string equality. A
			// property whose evaluated text already matches is left as written, even if its raw
			// text in the file differs.
			if (prop?.EvaluatedValue == settingValue) return;

			if (string.IsNullOrEmpty(settingValue) || settingValue == settingDefaultValue)
			{
				if (prop == null) return;
				msbuildProj.RemoveProperty(prop);
				settingUpdated = true;
				return;
			}

			msbuildProj.SetProperty(settingName, settingValue);
			settingUpdated = true;
		}

		/// <summary>
		/// Bools go through bool.ToString, giving True or False. A file holding lower-case true
		/// never matches, so it is rewritten as True, or removed if True is the default, and either
		/// way the update counts as a change.
		/// </summary>
		private static void UpdateSetting(Project msbuildProj, string settingName, bool settingValue,
			bool settingDefaultValue, ref bool settingUpdated)
			=> UpdateSetting(msbuildProj, settingName, settingValue.ToString(),
				settingDefaultValue.ToString(), ref settingUpdated);
	}
}
