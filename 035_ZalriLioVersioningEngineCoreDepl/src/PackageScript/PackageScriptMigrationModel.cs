/*
 * Immutable model of one deploy-once migration as a package script template sees it. It is built
 * through a fluent nested Builder whose setters each return the builder, so calls can be chained
 * before Build. Build copies the builder's current values into a new model. Any property never set
 * keeps its default, null for the references and Guid.Empty for the id.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal sealed class PackageScriptMigrationModel
    {
        public sealed class Builder
        {
            internal string DisplayName { get; private set; }
            internal Guid Id { get; private set; }
            internal string Checksum { get; private set; }
            internal IMigrationVersion Version { get; private set; }
            internal string Condition { get; private set; }

            internal IReadOnlyCollection<BatchModel> Batches => _batches;

            private readonly List<BatchModel> _batches = new List<BatchModel>();

            /// <summary>
            /// The builder's constructor is internal, so code outside the assembly must obtain a
            /// builder through CreateBuilder.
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

            public Builder SetVersion(IMigrationVersion version)
            {
                Version = version;
                return this;
            }

            public Builder SetCondition(string condition)
            {
                Condition = condition;
                return this;
            }

            /// <summary>
            /// Batches are appended rather than replaced, so calling this twice yields the batches
            /// from both calls in order.
            /// </summary>
            public Builder SetBatches(IEnumerable<BatchModel> batches)
            {
                _batches.AddRange(batches);
                return this;
            }

            public PackageScriptMigrationModel Build()
            {
                return new PackageScriptMigrationModel(this);
            }
        }

        public string DisplayName { get; }
        public Guid Id { get; }
        public string Checksum { get; }
        public IMigrationVersion Version { get; }
        public string Condition { get; }
        public IReadOnlyCollection<BatchModel> Batches { get; }

        /// <summary>
        /// Batches is not copied: the model holds the builder's own list, so batches added to the
        /// same builder after Build also appear in that model.
        /// </summary>
        private PackageScriptMigrationModel(Builder builder)
        {
            DisplayName = builder.DisplayName;
            Id = builder.Id;
            Checksum = builder.Checksum;
            Version = builder.Version;
            Condition = builder.Condition;
            Batches = builder.Batches;
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }
    }
}
