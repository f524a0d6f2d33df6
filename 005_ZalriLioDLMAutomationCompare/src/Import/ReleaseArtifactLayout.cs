/*
 * Fixed file names, folder names, flag names and schema versions that describe how a release
 * artifact is laid out on disk, shared by the importers, the exporter and the filter lookup.
 */
using System;

namespace ZalriLio.DLMAutomation.Compare.Import
{
	public static class ReleaseArtifactLayout
	{
		public const string FilterFilename = "Filter.scpf";
		public const string ZalriLioUpdateMetadataFilename = "ZalriLioUpdateMetadata.xml";
		public const string WarningsXmlFilename = "Warnings.xml";
		public const string TargetScriptsFolderName = "Target";
		public const string SourceScriptsFolderName = "Source";
		public const string UpdateSqlFilename = "Update.sql";
		public const string ChangesHtmlFilename = "Changes.html";
		public const string DriftHtmlFilename = "Drift.html";

		public const string StaticDataFlag = "includeStaticDataInChecks";
		public const string IgnoreAdditionalFlag = "ignoreAdditional";
		public const string IgnoreParserErrorsFlag = "ignoreParserErrors";

		public const string SchemaVersionString = "2.1";
		public const string WarningsVersionString = "2.0";

		/// <summary>
		/// Each URI appends its version string, e.g. the release schema URI ends in '/v2.1', so
		/// changing SchemaVersionString moves both this URI and SchemaVersion.
		/// </summary>
		public const string ZalriLioComDeliveryDatabaseReleaseSchemaUri = @"schemas.zalrilio.com/delivery/databaserelease/v" + SchemaVersionString;
		public const string ZalriLioComDeliveryWarningsUri = @"schemas.zalrilio.com/delivery/comparewarnings/v" + WarningsVersionString;

		/// <summary>
		/// Parsed once from SchemaVersionString into major 2, minor 1, so it can be compared as a
		/// Version.
		/// </summary>
		public static readonly Version SchemaVersion = new Version(SchemaVersionString);
        
        public const string ProjectFolder = "Project";
        public const string SnapshotFileName = "SnapshotPackageBytes.bin";
        public const string TargetedDeploymentScriptFileName = "TargetedDeploymentScript.sql";
        public const string ReportsFolder = "Reports";

        /// <summary>
        /// ReleaseArtifactImporter treats a States/Source subfolder as the sign of a
        /// DatabaseRelease, while the Project folder marks a ZalrilioDatabaseReleaseArtifact.
        /// </summary>
        public const string StatesFolder = "States";
        public const string PreReleaseMigrationLogStateFileName = "PreReleaseMigrationLogState.json";
    }
}
