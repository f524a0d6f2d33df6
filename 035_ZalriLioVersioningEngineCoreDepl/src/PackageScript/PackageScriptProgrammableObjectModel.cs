/*
 * Describes one programmable object for the package script: its display name, id, checksum,
 * condition and batches, all exposed through read-only properties. The model is assembled with a
 * fluent builder obtained from CreateBuilder and finished with Build.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal sealed class PackageScriptProgrammableObjectModel
    {
        public string DisplayName { get; }
        public Guid Id { get; }
        public string Checksum { get; }
        public string Condition { get; }
        public IReadOnlyCollection<BatchModel> Batches { get; }

        /// <summary>
        /// Batches receives the builder's own list rather than a copy, so batches added to the same
        /// builder after Build also appear in this model.
        /// </summary>
        public PackageScriptProgrammableObjectModel(Builder builder)
        {
            DisplayName = builder.DisplayName;
            Id = builder.Id;
            Checksum = builder.Checksum;
            Condition = builder.Condition;
            Batches = builder.Batches;
        }

        public static Builder CreateBuilder() => new Builder();

        public sealed class Builder
        {
            private readonly List<BatchModel> _batches = new List<BatchModel>();

            internal string DisplayName { get; private set; }
            internal Guid Id { get; private set; }
            internal string Checksum { get; private set; }
            internal string Condition { get; private set; }

            internal IReadOnlyCollection<BatchModel> Batches => _batches;

            /// <summary>
            /// The constructor is internal, so code outside this assembly can obtain a builder only
            /// through CreateBuilder.
            /// </summary>
            internal Builder()
            {
            }

            public Builder SetDisplayName(string displayName)
            {
                DisplayName = displayName;
                return this;
            }

            public Builder SetId(Guid id)
            {
                Id = id;
                return this;
            }

            public Builder SetChecksum(string checksum)
            {
                Checksum = checksum;
                return this;
            }

            public Builder SetCondition(string condition)
            {
                Condition = condition;
                return this;
            }

            public Builder SetBatches(IEnumerable<BatchModel> batches)
            {
                // Appends rather than replaces, so two calls with 2 and 3 batches leave 5 batches;
                // a null argument makes AddRange throw.
                _batches.AddRange(batches);
                return this;
            }

            public PackageScriptProgrammableObjectModel Build()
            {
                return new PackageScriptProgrammableObjectModel(this);
            }
        }
    }
}
