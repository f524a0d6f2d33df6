// Stand-in for the comparison facade's option sets (ReadyRoll.Comparison.IComparisonOptions,
// IDataComparisonOptions and the Facade's ComparisonOptions / DataComparisonOptions): immutable
// sets of named flags; Plus/Except and Add/Remove return new sets.

using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace ReadyRoll.Comparison
{
    public interface IComparisonOptions
    {
        IEnumerable<string> Names { get; }

        IComparisonOptions Plus(IComparisonOptions options);

        IComparisonOptions Except(IComparisonOptions options);

        bool Contains(IComparisonOptions options);
    }

    public interface IDataComparisonSuboptions
    {
        IEnumerable<string> Names { get; }

        IDataComparisonSuboptions Add(IDataComparisonSuboptions options);

        IDataComparisonSuboptions Remove(IDataComparisonSuboptions options);

        bool Contains(IDataComparisonSuboptions options);
    }

    public interface IDataComparisonOptions
    {
        string Name { get; }

        IDataComparisonSuboptions SqlOptions { get; set; }

        IDataComparisonSuboptions MappingOptions { get; set; }

        IDataComparisonSuboptions ComparisonOptions { get; set; }
    }

    public sealed class DataComparisonSuboptions : IDataComparisonSuboptions
    {
        private readonly ImmutableHashSet<string> m_Names;

        public DataComparisonSuboptions(params string[] names) : this(ImmutableHashSet.CreateRange(names))
        {
        }

        private DataComparisonSuboptions(ImmutableHashSet<string> names)
        {
            m_Names = names;
        }

        public IEnumerable<string> Names => m_Names;

        public IDataComparisonSuboptions Add(IDataComparisonSuboptions options) => new DataComparisonSuboptions(m_Names.Union(options.Names));

        public IDataComparisonSuboptions Remove(IDataComparisonSuboptions options) => new DataComparisonSuboptions(m_Names.Except(options.Names));

        public bool Contains(IDataComparisonSuboptions options) => options.Names.All(m_Names.Contains);
    }
}

namespace ReadyRoll.Comparison.Facade
{
    public sealed class ComparisonOptions : IComparisonOptions
    {
        public static readonly IComparisonOptions AddDatabaseUseStatement = new ComparisonOptions("AddDatabaseUseStatement");
        public static readonly IComparisonOptions AddWithEncryption = new ComparisonOptions("AddWithEncryption");
        public static readonly IComparisonOptions CaseSensitiveObjectDefinition = new ComparisonOptions("CaseSensitiveObjectDefinition");
        public static readonly IComparisonOptions ConsiderNextFilegroupInPartitionSchemes = new ComparisonOptions("ConsiderNextFilegroupInPartitionSchemes");
        public static readonly IComparisonOptions DecryptPost2KEncryptedObjects = new ComparisonOptions("DecryptPost2KEncryptedObjects");
        public static readonly IComparisonOptions DisableAndReenableDdlTriggers = new ComparisonOptions("DisableAndReenableDdlTriggers");
        public static readonly IComparisonOptions DoNotOutputCommentHeader = new ComparisonOptions("DoNotOutputCommentHeader");
        public static readonly IComparisonOptions DropAndCreateInsteadOfAlter = new ComparisonOptions("DropAndCreateInsteadOfAlter");
        public static readonly IComparisonOptions ForceColumnOrder = new ComparisonOptions("ForceColumnOrder");
        public static readonly IComparisonOptions IgnoreBindings = new ComparisonOptions("IgnoreBindings");
        public static readonly IComparisonOptions IgnoreCertificatesAndCryptoKeys = new ComparisonOptions("IgnoreCertificatesAndCryptoKeys");
        public static readonly IComparisonOptions IgnoreChecks = new ComparisonOptions("IgnoreChecks");
        public static readonly IComparisonOptions IgnoreCollations = new ComparisonOptions("IgnoreCollations");
        public static readonly IComparisonOptions IgnoreComments = new ComparisonOptions("IgnoreComments");
        public static readonly IComparisonOptions IgnoreConstraintNames = new ComparisonOptions("IgnoreConstraintNames");
        public static readonly IComparisonOptions IgnoreDataCompression = new ComparisonOptions("IgnoreDataCompression");
        public static readonly IComparisonOptions IgnoreDatabaseAndServerName = new ComparisonOptions("IgnoreDatabaseAndServerName");
        public static readonly IComparisonOptions IgnoreExtendedProperties = new ComparisonOptions("IgnoreExtendedProperties");
        public static readonly IComparisonOptions IgnoreFileGroups = new ComparisonOptions("IgnoreFileGroups");
        public static readonly IComparisonOptions IgnoreFillFactor = new ComparisonOptions("IgnoreFillFactor");
        public static readonly IComparisonOptions IgnoreFullTextIndexing = new ComparisonOptions("IgnoreFullTextIndexing");
        public static readonly IComparisonOptions IgnoreIdentityProperties = new ComparisonOptions("IgnoreIdentityProperties");
        public static readonly IComparisonOptions IgnoreIdentitySeedAndIncrement = new ComparisonOptions("IgnoreIdentitySeedAndIncrement");
        public static readonly IComparisonOptions IgnoreIndexLockProperties = new ComparisonOptions("IgnoreIndexLockProperties");
        public static readonly IComparisonOptions IgnoreIndexes = new ComparisonOptions("IgnoreIndexes");
        public static readonly IComparisonOptions IgnoreInsteadOfTriggers = new ComparisonOptions("IgnoreInsteadOfTriggers");
        public static readonly IComparisonOptions IgnoreKeys = new ComparisonOptions("IgnoreKeys");
        public static readonly IComparisonOptions IgnoreNocheckAndWithNocheck = new ComparisonOptions("IgnoreNocheckAndWithNocheck");
        public static readonly IComparisonOptions IgnoreNotForReplication = new ComparisonOptions("IgnoreNotForReplication");
        public static readonly IComparisonOptions IgnorePermissions = new ComparisonOptions("IgnorePermissions");
        public static readonly IComparisonOptions IgnoreQueueEventNotifications = new ComparisonOptions("IgnoreQueueEventNotifications");
        public static readonly IComparisonOptions IgnoreQuotedIdentifiersAndAnsiNullSettings = new ComparisonOptions("IgnoreQuotedIdentifiersAndAnsiNullSettings");
        public static readonly IComparisonOptions IgnoreReplicationTriggers = new ComparisonOptions("IgnoreReplicationTriggers");
        public static readonly IComparisonOptions IgnoreSchemaObjectAuthorization = new ComparisonOptions("IgnoreSchemaObjectAuthorization");
        public static readonly IComparisonOptions IgnoreSquareBrackets = new ComparisonOptions("IgnoreSquareBrackets");
        public static readonly IComparisonOptions IgnoreStatistics = new ComparisonOptions("IgnoreStatistics");
        public static readonly IComparisonOptions IgnoreStatisticsNorecompute = new ComparisonOptions("IgnoreStatisticsNorecompute");
        public static readonly IComparisonOptions IgnoreSystemNamedConstraintNames = new ComparisonOptions("IgnoreSystemNamedConstraintNames");
        public static readonly IComparisonOptions IgnoreTSqlT = new ComparisonOptions("IgnoreTSqlT");
        public static readonly IComparisonOptions IgnoreTriggerOrder = new ComparisonOptions("IgnoreTriggerOrder");
        public static readonly IComparisonOptions IgnoreTriggers = new ComparisonOptions("IgnoreTriggers");
        public static readonly IComparisonOptions IgnoreUserProperties = new ComparisonOptions("IgnoreUserProperties");
        public static readonly IComparisonOptions IgnoreUsers = new ComparisonOptions("IgnoreUsers");
        public static readonly IComparisonOptions IgnoreWhiteSpace = new ComparisonOptions("IgnoreWhiteSpace");
        public static readonly IComparisonOptions IgnoreWithElementOrder = new ComparisonOptions("IgnoreWithElementOrder");
        public static readonly IComparisonOptions IgnoreWithEncryption = new ComparisonOptions("IgnoreWithEncryption");
        public static readonly IComparisonOptions IgnoreWithNocheck = new ComparisonOptions("IgnoreWithNocheck");
        public static readonly IComparisonOptions IncludeDependencies = new ComparisonOptions("IncludeDependencies");
        public static readonly IComparisonOptions NoDeploymentLogging = new ComparisonOptions("NoDeploymentLogging");
        public static readonly IComparisonOptions NoErrorHandling = new ComparisonOptions("NoErrorHandling");
        public static readonly IComparisonOptions NoTransactions = new ComparisonOptions("NoTransactions");
        public static readonly IComparisonOptions ObjectExistenceChecks = new ComparisonOptions("ObjectExistenceChecks");
        public static readonly IComparisonOptions SeparateTriggers = new ComparisonOptions("SeparateTriggers");
        public static readonly IComparisonOptions ThrowOnFileParseFailed = new ComparisonOptions("ThrowOnFileParseFailed");
        public static readonly IComparisonOptions UseCompatibilityLevel = new ComparisonOptions("UseCompatibilityLevel");

        /// <summary>The set a new comparison starts from.</summary>
        public static readonly IComparisonOptions Default = IgnoreWhiteSpace.Plus(IgnoreFillFactor).Plus(IgnoreFileGroups).Plus(IgnoreUserProperties).Plus(IgnoreWithElementOrder);

        private readonly ImmutableHashSet<string> m_Names;

        private ComparisonOptions(string name) : this(ImmutableHashSet.Create(name))
        {
        }

        private ComparisonOptions(ImmutableHashSet<string> names)
        {
            m_Names = names;
        }

        public IEnumerable<string> Names => m_Names;

        public IComparisonOptions Plus(IComparisonOptions options) => new ComparisonOptions(m_Names.Union(options.Names));

        public IComparisonOptions Except(IComparisonOptions options) => new ComparisonOptions(m_Names.Except(options.Names));

        public bool Contains(IComparisonOptions options) => options.Names.All(m_Names.Contains);

        public override string ToString() => string.Join(", ", m_Names.OrderBy(n => n));
    }

    public sealed class DataComparisonOptions : IDataComparisonOptions
    {
        public static class Sql
        {
            public static readonly IDataComparisonSuboptions DontUseTransactions = new DataComparisonSuboptions("DontUseTransactions");
            public static readonly IDataComparisonSuboptions DisableKeys = new DataComparisonSuboptions("DisableKeys");
            public static readonly IDataComparisonSuboptions DropConstraintsAndIndexes = new DataComparisonSuboptions("DropConstraintsAndIndexes");
            public static readonly IDataComparisonSuboptions DisableTriggers = new DataComparisonSuboptions("DisableTriggers");
            public static readonly IDataComparisonSuboptions DdlTriggerDisable = new DataComparisonSuboptions("DdlTriggerDisable");
            public static readonly IDataComparisonSuboptions DontOutputComments = new DataComparisonSuboptions("DontOutputComments");
            public static readonly IDataComparisonSuboptions ReseedIdentity = new DataComparisonSuboptions("ReseedIdentity");
            public static readonly IDataComparisonSuboptions SkipFkChecks = new DataComparisonSuboptions("SkipFkChecks");
            public static readonly IDataComparisonSuboptions TransportClrBinary = new DataComparisonSuboptions("TransportClrBinary");
        }

        public static class Mapping
        {
            public static readonly IDataComparisonSuboptions IncludeTimestamps = new DataComparisonSuboptions("IncludeTimestamps");
            public static readonly IDataComparisonSuboptions IncludeIndexedViews = new DataComparisonSuboptions("IncludeIndexedViews");
            public static readonly IDataComparisonSuboptions CaseSensitiveObjectDefinition = new DataComparisonSuboptions("CaseSensitiveObjectDefinition");
            public static readonly IDataComparisonSuboptions IgnoreUnderscores = new DataComparisonSuboptions("IgnoreUnderscores");
        }

        public static class Comparison
        {
            public static readonly IDataComparisonSuboptions ForceBinaryCollation = new DataComparisonSuboptions("ForceBinaryCollation");
            public static readonly IDataComparisonSuboptions TrimTrailingSpaces = new DataComparisonSuboptions("TrimTrailingSpaces");
            public static readonly IDataComparisonSuboptions CompressTemporaryFiles = new DataComparisonSuboptions("CompressTemporaryFiles");
            public static readonly IDataComparisonSuboptions TreatEmptyStringAsNull = new DataComparisonSuboptions("TreatEmptyStringAsNull");
            public static readonly IDataComparisonSuboptions UseChecksumComparison = new DataComparisonSuboptions("UseChecksumComparison");
            public static readonly IDataComparisonSuboptions UseFullPrecisionForComparison = new DataComparisonSuboptions("UseFullPrecisionForComparison");
        }

        private DataComparisonOptions(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IDataComparisonSuboptions SqlOptions { get; set; } = new DataComparisonSuboptions();

        public IDataComparisonSuboptions MappingOptions { get; set; } = new DataComparisonSuboptions();

        public IDataComparisonSuboptions ComparisonOptions { get; set; } = new DataComparisonSuboptions();

        /// <summary>The default set, named for the tool it is for; every flag starts off.</summary>
        public static IDataComparisonOptions DefaultFor(string name) => new DataComparisonOptions(name);
    }
}

namespace ReadyRoll.Comparison.Facade
{
    public static class DefaultSqlCompareOptions
    {
        /// <summary>Whether a new comparison starts with the option on.</summary>
        public static bool DefaultFor(IComparisonOptions option) => ComparisonOptions.Default.Contains(option);
    }
}
