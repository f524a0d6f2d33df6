/*
 * Turns a finished data comparison into SQL script text. The script is saved to a temporary file,
 * rewritten in place by the cleaner and then by the formatter, and read back. Each rewrite gets
 * its own reader and writer factories over that same path. The temporary file is deleted in the
 * finally block whether or not a step throws.
 */
using System.Collections.Generic;
using log4net;
using ZalriLio.Versioning.Core.SqlCompare;
using ZalriLio.Versioning.Core.StaticData.Properties;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using ZalriLio.Versioning.Core.PendingChanges;
using System;
using System.IO;
using System.Text;

namespace ZalriLio.Versioning.Core.StaticData
{
	public interface IStaticDataSynchronizer
	{
		string GenerateDataSyncSql(IDataComparison data, SqlDsp sqlDsp, bool schemaSyncWasPerformed, IEnumerable<IPendingChange> baselineChanges = null);
	}

	internal sealed class StaticDataSynchronizer : IStaticDataSynchronizer
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(StaticDataSynchronizer));
		private readonly ICompareDataScriptCleaner _compareDataScriptCleaner;
		private readonly ICompareDataScriptFormatter _compareDataScriptFormatter;

		public StaticDataSynchronizer(ICompareDataScriptCleaner compareDataScriptCleaner, ICompareDataScriptFormatter compareDataScriptFormatter)
		{
			_compareDataScriptCleaner = compareDataScriptCleaner;
			_compareDataScriptFormatter = compareDataScriptFormatter;
		}

		public string GenerateDataSyncSql(IDataComparison data, SqlDsp sqlDsp, bool schemaSyncWasPerformed, IEnumerable<IPendingChange> baselineChanges = null)
		{
			var dataSyncFile = Path.GetTempFileName();

			// GetTempFileName creates an empty file, and deleting it here leaves only the reserved
			// path for SaveToFile to write to.
			DeleteIfExists(dataSyncFile);

			try
			{
				var dataSqlProvider = ComparisonFactory.CreateSqlProvider();
				dataSqlProvider.Options = data.Options;

				using (var block = dataSqlProvider.Block)
				{
					dataSqlProvider.GetMigrationSql(data, true).SaveToFile(dataSyncFile);
				}

				// Both factories point at the same file, and the writer truncates it, so any
				// content still needed must be read before the writer opens.
				_compareDataScriptCleaner.CleanupSql(() => new StreamReader(dataSyncFile), () => new StreamWriter(dataSyncFile, false, Encoding.UTF8), sqlDsp);

				Log.Debug($"Parsing data sync script for any objects requiring a baseline check '{Path.GetFileName(dataSyncFile)}'...");

				// Prefix the generated sql with an execution environment reset when a schema sync was performed.
				_compareDataScriptFormatter.ReformatSql(
					() => new StreamReader(dataSyncFile),
					() => new StreamWriter(dataSyncFile, false, Encoding.UTF8),
					sqlDsp,
					baselineChanges,
					Environment.NewLine + (schemaSyncWasPerformed ? Resources.SqlExecutionEnvironmentReset + Environment.NewLine + Environment.NewLine : string.Empty),
					Environment.NewLine + "GO");

				// This returns the text after both rewrites; the finally block still removes the
				// file afterward.
				return File.ReadAllText(dataSyncFile);
			}
			finally
			{
				DeleteIfExists(dataSyncFile);
			}
		}

		/// <summary>
		/// The Exists check lets cleanup run both before anything is written and after a failure
		/// that left no file.
		/// </summary>
		private static void DeleteIfExists(string dataSyncFile)
		{
			if (File.Exists(dataSyncFile))
				File.Delete(dataSyncFile);
		}
	}
}
