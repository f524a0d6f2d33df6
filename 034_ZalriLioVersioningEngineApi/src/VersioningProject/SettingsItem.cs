/*
 * Pairs a string key with a dictionary of string metadata, both stored as given.
 */
using System;
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    [Serializable]
    public sealed class SettingsItem
    {
        public SettingsItem(String key, IDictionary<String, String> metadata)
        {
            Key = key;
            Metadata = metadata;
        }

        public String Key { get; }

        public IDictionary<String, String> Metadata { get; }

        /// <summary>
        /// Each pair prints as [key, value], so "X" with {a:1, b:2} gives "Key: X, Metadata: [a,
        /// 1];[b, 2]". Null Metadata makes String.Join throw.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Key)}: {Key}, {nameof(Metadata)}: {String.Join(";", Metadata)}";
        }
    }
}
