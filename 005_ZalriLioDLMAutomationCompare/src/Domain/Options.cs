/*
 * Builds a case-insensitive set of comparison option names and renders it as command-line
 * arguments. A static constructor builds one lookup that maps each full name and each short alias
 * to its full name. Instances use it to canonicalize tokens and to record names it lacks. The
 * string constructor applies comma-separated +/- tokens in order over a base set, so a later token
 * for an option wins, and it reports options given with both signs. Equality and hashing depend
 * only on the resulting set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.Domain
{
    [Serializable]
    public sealed class Options : IEquatable<Options>
    {
        /// <summary>
        /// Kept as a constant so the same text serves as a default, as an alias key and as the
        /// entry filtered out of DefaultScriptFolderValidationOptions.
        /// </summary>
        private const string IgnoreTSQLTOption = "IgnoreTSQLT";
        static readonly IEnumerable<string> DefaultOptions = new[]
            {
                "ConsiderNextFilegroupInPartitionSchemes",
                "DecryptPost2KEncryptedObjects",
                "DoNotOutputCommentHeader",
                "ForceColumnOrder",
                "IgnoreCertificatesAndCryptoKeys",
                "IgnoreDatabaseAndServerName",
                IgnoreTSQLTOption,
                "IgnoreUsersPermissionsAndRoleMemberships",
                "IgnoreUserProperties",
                "IgnoreWhiteSpace",
                "IgnoreWithElementOrder",
                "IncludeDependencies",
                "NoDeploymentLogging",
                "ThrowOnFileParseFailed",
                "UseCompatibilityLevel"
            };

        static readonly IEnumerable<string> MakeScriptsFolderOptions = new[]
            {
                "DecryptPost2KEncryptedObjects",
                "IncludeDependencies"
            };

        /// <summary>
        /// Holds the lookup's keys, which are every full name and every alias, sorted ignoring
        /// case.
        /// </summary>
        internal static readonly IEnumerable<string> AllValidOptions;
        static readonly Func<string, bool> IsValidOption;
        static readonly Func<string, string> CanonicalizeOption;
        public static readonly Options Default;
        public static readonly Options DefaultScriptFolderValidationOptions;
        public static readonly Options MakeScriptsFolder;

        /// <summary>
        /// Sorted with a case-insensitive comparer, so names differing only in case collapse to one
        /// entry and enumeration order does not depend on insertion order; GetCompareOptions,
        /// ToString and Equals rely on that order.
        /// </summary>
        readonly ISet<string> _compareOptions = new SortedSet<string>(StringComparer.InvariantCultureIgnoreCase);
        readonly ISet<string> _invalidOptions = new SortedSet<string>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Only the string-parsing constructor assigns this, so it stays null for instances built
        /// from a plain list.
        /// </summary>
        readonly IEnumerable<Tuple<string, bool>> _ambiguousOptions;

        static Options()
        {
            var aliases = new Dictionary<string, string>
                {
                   { "AddDatabaseUseStatement", "adus" },
                   { "AddWithEncryption", "we" },
                   { "CaseSensitiveObjectDefinition", "cs" },
                   { "ConsiderNextFilegroupInPartitionSchemes", "cfgps" },
                   { "DecryptPost2kEncryptedObjects", "dp2k" },
                   { "DisableAndReenableDDLTriggers", "drd" },
                   { "DoNotOutputCommentHeader", "nc" },
                   { "DropAndCreateInsteadOfAlter", "dacia" },
                   { "ForceColumnOrder", "f" },
                   { "IgnoreBindings", "ib" },
                   { "IgnoreCertificatesAndCryptoKeys", "icc" },
                   { "IgnoreChecks", "ich" },
                   { "IgnoreCollations", "ic" },
                   { "IgnoreComments", "icm" },
                   { "IgnoreConstraintNames", "icn" },
                   { "IgnoreDatabaseAndServerName", "idsn" },
                   { "IgnoreDatabaseName", "idn" },
                   { "IgnoreDataCompression", "idc" },
                   { "IgnoreExtendedProperties", "ie" },
                   { "IgnoreFileGroups", "ifg" },
                   { "IgnoreFillFactor", "if" },
                   { "IgnoreFullTextIndexing", "ift" },
                   { "IgnoreIdentityProperties", "iip" },
                   { "IgnoreIdentitySeedAndIncrement", "isi" },
                   { "IgnoreIndexes", "ii" },
                   { "IgnoreIndexLockProperties", "iilp" },
                   { "IgnoreInsteadOfTriggers", "iit" },
                   { "IgnoreKeys", "ik" },
                   { "IgnoreMigrationScripts", "ims" },
                   { "IgnoreNocheckAndWithNocheck", "inwn" },
                   { "IgnoreNotForReplication", "infr" },
                   { "IgnoreNullability", "in" },
                   { "IgnorePerformanceIndexes", "ipi" },
                   { "IgnorePermissions", "ip" },
                   { "IgnoreQueueEventNotifications", "iqen" },
                   { "IgnoreQuotedIdentifiersAndAnsiNullSettings", "iq" },
                   { "IgnoreReplicationTriggers", "irpt" },
                   { "IgnoreSchemaObjectAuthorization", "isoa" },
                   { "IgnoreSquareBrackets", "isb" },
                   { "IgnoreStatistics", "ist" },
                   { "IgnoreStatisticsNorecompute", "isn" },
                   { "IgnoreSystemNamedConstraintNames", "iscn" },
                   { "IgnoreTriggerOrder", "ito" },
                   { "IgnoreTriggers", "it" },
                   { IgnoreTSQLTOption, "itst" },
                   { "IgnoreUserProperties", "iup" },
                   { "IgnoreUsersPermissionsAndRoleMemberships", "iu" },
                   { "IgnoreWhiteSpace", "iw" },
                   { "IgnoreWithElementOrder", "iweo" },
                   { "IgnoreWithEncryption", "iwe" },
                   { "IgnoreWithNocheck", "iwn" },
                   { "IncludeDependencies", "incd" },
                   { "NoAutoColumnMapping", "nacm" },
                   { "NoDeploymentLogging", "ndl" },
                   { "NoErrorHandling", "neh" },
                   { "NoTransactions", "nt" },
                   { "ObjectExistenceChecks", "oec" },
                   { "ThrowOnFileParseFailed", "tofpf" },
                   { "UseCompatibilityLevel", "ucl" },
                   { "UseClrUdtToStringForClrMigration", "uclr" }
                };

            // Every alias table entry yields two lookup entries: the full name mapped to itself
            // and its alias mapped to the full name.
            var identityLookup = from x in aliases select new KeyValuePair<string, string>(x.Key, x.Key);
            var valueLookup = from x in aliases select new KeyValuePair<string, string>(x.Value, x.Key);
            // A full name or alias repeated exactly, or repeated ignoring case, throws here, and
            // the type then cannot be initialized.
            var lookup = new SortedDictionary<string, string>(identityLookup.Concat(valueLookup).ToDictionary(x => x.Key, x => x.Value), StringComparer.InvariantCultureIgnoreCase);

            AllValidOptions = lookup.Keys;
            IsValidOption = lookup.ContainsKey;
            // Names absent from the lookup come back unchanged, so they still reach the option set
            // under their raw text. For example "iw" becomes "IgnoreWhiteSpace" and
            // "DECRYPTPOST2KENCRYPTEDOBJECTS" becomes "DecryptPost2kEncryptedObjects".
            CanonicalizeOption = raw =>
                {
                    string clean;
                    return lookup.TryGetValue(raw, out clean) ? clean : raw;
                };
            // The lookup must be built before these instances, because their constructors call
            // IsValidOption and CanonicalizeOption.
            Default = new Options(DefaultOptions);
            MakeScriptsFolder = new Options(MakeScriptsFolderOptions);
            // The ordinal != matches only the constant's exact text, which is how it appears in
            // DefaultOptions.
            DefaultScriptFolderValidationOptions = new Options(DefaultOptions.Where(option => option != IgnoreTSQLTOption));
        }

        public Options(IEnumerable<string> options)
        {
            Guard.ArgumentNotNull(options, "options");

            foreach (var option in options)
            {
                AddOption(option);
            }
        }

        /// <summary>
        /// The token string is applied on top of DefaultOptions, not on an empty set.
        /// </summary>
        public Options(string option)
            : this(option, DefaultOptions)
        {
        }

        public Options(string option, IEnumerable<string> baseOptions)
            : this(baseOptions)
        {
            Guard.ArgumentNotNull(option, "option");

            // Each non-blank token is trimmed, then stripped of all leading and trailing '+' and
            // '-'. Only a leading '-' makes it a removal, so unsigned tokens add. For example
            // "-iw, +IgnoreChecks,f" gives ("iw", false), ("IgnoreChecks", true) and ("f", true).
            var options = (from x in option.Split(',')
                          where !string.IsNullOrWhiteSpace(x)
                         select x.Trim() into x
                         select Tuple.Create(x.Trim('+', '-'), !x.StartsWith("-"))).ToList();

            // Tokens are grouped by canonical name, so "iw" and "-IgnoreWhiteSpace" form one
            // group. A group with both signs is recorded with its last sign, which is the one the
            // loop below leaves in effect.
            _ambiguousOptions = (from grouping in options.GroupBy(token => CanonicalizeOption(token.Item1))
                                 where grouping.Select(token => token.Item2).Distinct().Count() > 1
                                 select Tuple.Create(grouping.Key, grouping.Last().Item2)).ToList();

            // Tokens are applied in their written order, so "+iw,-iw" ends without
            // IgnoreWhiteSpace.
            foreach (var token in options)
            {
                if (token.Item2)
                {
                    AddOption(token.Item1);
                }
                else
                {
                    RemoveOption(token.Item1);
                }
            }
        }

        void AddOption(string option)
        {
            // An unknown name is recorded but not rejected; it is still added under its raw text.
            if (!IsValidOption(option))
            {
                _invalidOptions.Add(option);
            }

            _compareOptions.Add(CanonicalizeOption(option));
        }

        void RemoveOption(string option)
        {
            // Removing an unknown name also records it as invalid, even though the removal itself
            // usually changes nothing.
            if (!IsValidOption(option))
            {
                _invalidOptions.Add(option);
            }

            _compareOptions.Remove(CanonicalizeOption(option));
        }

        public IEnumerable<string> CompareOptions
        {
            get { return _compareOptions; }
        }

        public IEnumerable<string> InvalidOptions
        {
            get { return _invalidOptions; }
        }

        public IEnumerable<Tuple<string, bool>> AmbiguousOptions
        {
            get { return _ambiguousOptions; }
        }

        public string GetCompareOptions()
        {
            // An empty set produces an explicit "none" rather than an empty option list.
            if (!_compareOptions.Any()) return "/options:none";
            return "/options:" + string.Join(",", _compareOptions);
        }

        public string GetDataCompareOptions()
        {
            // Data comparison always starts from Default and carries over only
            // CaseSensitiveObjectDefinition, found through the set's case-insensitive comparer.
            return "/options:Default" + (_compareOptions.Contains("CaseSensitiveObjectDefinition") ? ",CaseSensitiveObjectDefinition" : "");
        }

        public override string ToString()
        {
            return string.Join(", ", _compareOptions);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Options);
        }

        public bool Equals(Options other)
        {
            // Both sets are sorted by the same comparer, so SequenceEqual compares contents
            // regardless of the order options were added.
            return other != null && _compareOptions.SequenceEqual(other._compareOptions);
        }

        public override int GetHashCode()
        {
            // XOR is order-independent, so equal sets give equal hashes.
            return _compareOptions == null ? 0 : _compareOptions.Aggregate(0, (acc, option) => acc ^ option.GetHashCode());
        }
    }
}
