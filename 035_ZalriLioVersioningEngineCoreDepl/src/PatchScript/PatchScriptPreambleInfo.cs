/*
 * Holds the settings used to build a patch-script preamble: target database and server names,
 * database paths, deploy path, generation time, machine name and product version. Instances are
 * created only through the nested Builder, whose setters each return the builder for chaining.
 * Build copies the builder's current values into a new instance whose properties have getters
 * only. Values that are never set stay at their defaults, which is null for strings and paths and
 * default(DateTimeOffset) for the time.
 */
using System;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript
{
    /// <summary>
    /// The class is immutable once built; later changes to the builder do not affect an instance
    /// already created.
    /// </summary>
    public sealed class PatchScriptPreambleInfo
    {
        public string TargetDatabaseName { get; }
        public string InternalServerName { get; }
        public DatabasePaths DatabasePaths { get; }
        public string DeployPath { get; }
        public DateTimeOffset ScriptGenerationTime { get; }
        public string MachineName { get; }
        public string ProductVersionNumber { get; }

        /// <summary>
        /// The constructor is private so the builder is the only way in. It copies each value, so
        /// the builder can be reused to create further instances.
        /// </summary>
        private PatchScriptPreambleInfo(Builder builder)
        {
            TargetDatabaseName = builder.TargetDatabaseName;
            InternalServerName = builder.InternalServerName;
            DatabasePaths = builder.DatabasePaths;
            DeployPath = builder.DeployPath;
            ScriptGenerationTime = builder.ScriptGenerationTime;
            MachineName = builder.MachineName;
            ProductVersionNumber = builder.ProductVersionNumber;
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Its properties are internal-readable with private setters, so code in this assembly can
        /// inspect them but only the Set methods change them.
        /// </summary>
        public sealed class Builder
        {
            internal string TargetDatabaseName { get; private set; }
            internal string InternalServerName { get; private set; }
            internal DatabasePaths DatabasePaths { get; private set; }
            internal string DeployPath { get; private set; }
            /// <summary>
            /// No setter for this value validates it, so any DateTimeOffset, including the default,
            /// is accepted.
            /// </summary>
            internal DateTimeOffset ScriptGenerationTime { get; private set; }
            internal string MachineName { get; private set; }
            internal string ProductVersionNumber { get; private set; }

            public Builder SetTargetDatabaseName(string targetDatabaseName)
            {
                TargetDatabaseName = targetDatabaseName;
                return this;
            }

            public Builder SetInternalServerName(string internalServerName)
            {
                InternalServerName = internalServerName;
                return this;
            }

            public Builder SetDatabasePaths(DatabasePaths databasePaths)
            {
                DatabasePaths = databasePaths;
                return this;
            }

            public Builder SetDeployPath(string deployPath)
            {
                DeployPath = deployPath;
                return this;
            }

            public Builder SetScriptGenerationTime(DateTimeOffset scriptGenerationTime)
            {
                ScriptGenerationTime = scriptGenerationTime;
                return this;
            }

            public Builder SetMachineName(string machineName)
            {
                MachineName = machineName;
                return this;
            }

            public Builder SetProductVersionNumber(string productVersionNumber)
            {
                ProductVersionNumber = productVersionNumber;
                return this;
            }

            /// <summary>
            /// Build performs no checks. Calling it twice yields two separate instances holding the
            /// same values.
            /// </summary>
            public PatchScriptPreambleInfo Build()
            {
                return new PatchScriptPreambleInfo(this);
            }
        }
    }
}
