/*
 * Builds the comparer that sets the deployment order of deploy-changes scripts. The project's
 * DeployChangesExecutionOrder entries, each shaped id|subPath, are parsed into GUIDs and numbered
 * by their position in that list. Scripts sort by that number. Unlisted scripts and ties fall back
 * to a case-insensitive file path comparison. Entries that do not parse are logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using log4net;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder
{
	internal sealed class ProgrammableObjectComparerFactory : IProgrammableObjectComparerFactory
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(ProgrammableObjectComparerFactory));

		private const string IdCaptureGroup = "id";
		private const string SubPathCaptureGroup = "subPath";
		/// <summary>
		/// Matches one whole entry: a non-empty id with no pipe, then a pipe, then a non-empty sub
		/// path; only the id group is used.
		/// </summary>
		private static readonly Regex DeployChangesExecutionOrderRegex = new Regex(
			string.Format("^(?<{0}>[^|]+)\\|(?<{1}>.+)$", IdCaptureGroup, SubPathCaptureGroup), RegexOptions.Multiline);

		public IComparer<ChangeScriptWithFilePath<DeployChangesMigration>> GetComparer(DatabaseProjectSettings databaseProjectSettings)
		{
			var index = 0;
			// Bad entries come back null and are dropped, and duplicates are removed so
			// ToDictionary gets unique keys; index counts only kept entries, e.g. [A, bad, B]
			// gives A→0, B→1.
			var migrationIdsToOrder = databaseProjectSettings.DeployChangesExecutionOrder
				.Select(ParseExecutionOrderGuid)
				.Where(maybeId => maybeId.HasValue)
				.Distinct()
				.ToDictionary(id => id, id => index++);
			return Comparer<ChangeScriptWithFilePath<DeployChangesMigration>>.Create((programmableObject1, programmableObject2) =>
			{
				var result = GetMigrationOrder(programmableObject1, programmableObject2);
				if (result == 0)
					return CompareUsingFilePath(programmableObject1, programmableObject2);

				return result;
			});

			int GetMigrationOrder(ChangeScriptWithFilePath<DeployChangesMigration> programmableObject1, ChangeScriptWithFilePath<DeployChangesMigration> programmableObject2)
			{
				return GetMigrationOrderIndex(programmableObject1.Script).CompareTo(GetMigrationOrderIndex(programmableObject2.Script));
			}

			int GetMigrationOrderIndex(DeployChangesMigration migration)
			{
				// Scripts whose id is not listed get int.MaxValue, so they sort after every listed
				// script and, among themselves, by file path.
				if (!migrationIdsToOrder.ContainsKey(migration.Metadata.Id))
					return int.MaxValue;

				return migrationIdsToOrder[migration.Metadata.Id];
			}
		}

		private static int CompareUsingFilePath(ChangeScriptWithFilePath<DeployChangesMigration> migration1, ChangeScriptWithFilePath<DeployChangesMigration> migration2)
		{
			return string.Compare(migration1.FilePath, migration2.FilePath, System.StringComparison.InvariantCultureIgnoreCase);
		}

		private Guid? ParseExecutionOrderGuid(string orderItem)
		{
			// The entry is logged and yields null either when it does not fit the pattern or when
			// its id part is not a valid GUID.
			if (DeployChangesExecutionOrderRegex.IsMatch(orderItem))
				try
				{
					return new Guid(DeployChangesExecutionOrderRegex.Match(orderItem).Groups[IdCaptureGroup].Value);
				}
				catch(Exception exception)
				{
					Log.Error(string.Format("{0} value is invalid: {1}.", "DeployChangesExecutionOrder", orderItem), exception);
				}
			else
				Log.Error(string.Format("{0} value is invalid: {1}.", "DeployChangesExecutionOrder", orderItem));

			return null;
		}
	}
}
