/*
 * Chooses which tables and columns take part in a data comparison and then runs it. Compare first
 * clears the Include flag on every table mapping. It then includes the tables named in the
 * project's include list, turns off excluded columns within those tables, and calls
 * CompareDatabases only if at least one table is still included. The mappings are changed in
 * place, and the result reports whether the comparison ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ReadyRoll.Comparison;


namespace ZalriLio.Versioning.Core.StaticData
{
	public static class StaticDataComparer
	{
		public static bool Compare(IDataComparison data, IDatabase sandboxData, IDatabase shadowData, ITableMappings mappings, DatabaseProjectSettings settings, ILogger logger)
		{
			// An empty include list skips data sync before the mappings are touched, so they keep
			// whatever Include flags they already had.
			if (settings.IncludeObjectsInDataSync.Count == 0)
			{
				return false;
			}
			logger.Info("        Comparing data...");
			var includeObjectsInDataSyncRef = settings.IncludeObjectsInDataSync.Select(x => new DatabaseObjectRef(x)).ToList();
			var excludeColumnsFromDataSyncRef = settings.ExcludeColumnsFromDataSync.Select(x => new DatabaseObjectRef(x)).ToList();
			ApplyDataExclude(mappings, includeObjectsInDataSyncRef, excludeColumnsFromDataSyncRef);

			if (!mappings.Any(x => x.Include))
			{
				logger.Info("DATA SYNC: No tables selected for sync.");
				return false;
			}
			else
			{
				logger.Info ("        Starting data compare...");
				data.CompareDatabases(sandboxData, shadowData, mappings);
				return true;
			}
		}

		private static void ApplyDataExclude(ITableMappings mappings, List<DatabaseObjectRef> includeObjectsInDataSyncRef,
			List<DatabaseObjectRef> excludeColumnsFromDataSyncRef)
		{
			foreach (var mapping in mappings)
			{
				// Clearing every table first means only tables named in the include list end up
				// synced, whatever flags the mappings arrived with.
				mapping.Include = false;
			}

			foreach (var item in includeObjectsInDataSyncRef)
			{
				// The second object is used when present, else the first, and matched by fully
				// qualified name ignoring case; only the first matching mapping is included.
				var tableMapping = mappings.FirstOrDefault(mapping =>
				{
					return (mapping.Object2 ?? mapping.Object1).FullyQualifiedName.Equals(item.SqlObjectQualifiedName,
						StringComparison.InvariantCultureIgnoreCase);
				});

				if (tableMapping != null)
				{
					tableMapping.Include = true;

					foreach (var fieldMapping in tableMapping.FieldMappings)
					{
						var tableName = tableMapping.Object2 ?? tableMapping.Object1;
						var columnName = fieldMapping.Object2 ?? fieldMapping.Object1;

						// This builds a name like [dbo].[Orders].[Id] to test against the exclude
						// list. Column flags are only cleared here, never set, so columns that are
						// not excluded keep their incoming flags.
						var fullColumnName = $"[{tableName.Owner}].[{tableName.Name}].[{columnName.Name}]";

						var shouldExcludeColumn = excludeColumnsFromDataSyncRef.Any(x => x.SqlObjectQualifiedName.Equals(fullColumnName, StringComparison.InvariantCultureIgnoreCase));
						if (shouldExcludeColumn)
						{
							fieldMapping.Include = false;
						}
					}
				}
			}
		}
	}
}
