/*
 * Produces a revert deployment script and writes it to a TextWriter. RevertScriptGenerationInfo,
 * filled through its Builder, holds every input the script needs. RevertScriptGenerator picks the
 * standard or the Azure template group and hands both to RevertScriptWriter. The writer emits four
 * parts in a fixed order: the preamble, the combined pre-scripts, a transactional section, and
 * finally the combined post-scripts. The transactional section holds the database check and schema
 * snapshot truncation followed by the wrapped revert SQL. The same template group goes to every
 * collaborator, so all parts come from one template file.
 */
using System.Collections.Generic;
using System.IO;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalSchema;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts
{
    /// <summary>
    /// Inputs for one revert script. Its properties are internal, so code outside this assembly can
    /// build an instance but cannot read it back.
    /// </summary>
    public sealed class RevertScriptGenerationInfo
    {
        internal InternalScriptPreambleInfo ScriptPreambleInfo { get; }
        internal InternalSchemaInfo InternalSchemaInfo { get; }
        internal IReadOnlyCollection<PreScript> PreScripts { get; }
        internal IReadOnlyCollection<PostScript> PostScripts { get; }
        internal string RevertSql { get; }
        internal IMigrationVersion LastMigrationVersion { get; }
        internal DatabaseProjectSettings Settings { get; }

        private RevertScriptGenerationInfo(Builder builder)
        {
            ScriptPreambleInfo = builder.ScriptPreambleInfo;
            InternalSchemaInfo = builder.InternalSchemaInfo;
            PreScripts = builder.PreScripts;
            PostScripts = builder.PostScripts;
            RevertSql = builder.RevertSql;
            LastMigrationVersion = builder.LastMigrationVersion;
            Settings = builder.Settings;
        }

        public static Builder CreateBuilder()
        {
            return new Builder();
        }

        public sealed class Builder
        {
            /// <summary>
            /// Pre and post scripts accumulate across calls rather than being replaced, so the
            /// single and bulk setters can be mixed; duplicates are kept, in the order added.
            /// </summary>
            private readonly List<PreScript> _preScripts = new List<PreScript>();
            private readonly List<PostScript> _postScripts = new List<PostScript>();

            internal InternalScriptPreambleInfo ScriptPreambleInfo { get; private set; }
            internal InternalSchemaInfo InternalSchemaInfo { get; private set; }
            /// <summary>
            /// These return the live lists, and the built object keeps the same references, so
            /// scripts added after Build also appear in objects already built.
            /// </summary>
            internal IReadOnlyCollection<PreScript> PreScripts => _preScripts;
            internal IReadOnlyCollection<PostScript> PostScripts => _postScripts;
            internal string RevertSql { get; private set; }
            internal IMigrationVersion LastMigrationVersion { get; private set; }
            internal DatabaseProjectSettings Settings { get; private set; }

            public Builder SetScriptPreambleInfo(InternalScriptPreambleInfo scriptPreambleInfo)
            {
                ScriptPreambleInfo = scriptPreambleInfo;

                return this;
            }

            /// <summary>
            /// Stores the InternalSchemaInfo that the writer later uses to render the snapshot
            /// truncation.
            /// </summary>
            public Builder SetInternalSetupInfo(InternalSchemaInfo internalSchemaInfo)
            {
                InternalSchemaInfo = internalSchemaInfo;

                return this;
            }

            public Builder SetPreScript(PreScript preDeploymentScriptInfo)
            {
                _preScripts.Add(preDeploymentScriptInfo);

                return this;
            }

            /// <summary>
            /// AddRange enumerates the sequence immediately; a null sequence throws
            /// ArgumentNullException.
            /// </summary>
            public Builder SetPreScripts(IEnumerable<PreScript> preDeploymentScriptInfo)
            {
                _preScripts.AddRange(preDeploymentScriptInfo);

                return this;
            }

            public Builder SetPostScript(PostScript postDeploymentScriptInfo)
            {
                _postScripts.Add(postDeploymentScriptInfo);

                return this;
            }

            public Builder SetPostScripts(IEnumerable<PostScript> postDeploymentScriptInfo)
            {
                _postScripts.AddRange(postDeploymentScriptInfo);

                return this;
            }

            public Builder SetRevertSql(string revertSql)
            {
                RevertSql = revertSql;

                return this;
            }

            public Builder SetLastMigrationVersion(IMigrationVersion lastMigrationVersion)
            {
                LastMigrationVersion = lastMigrationVersion;

                return this;
            }

            public Builder SetSettings(DatabaseProjectSettings settings)
            {
                Settings = settings;

                return this;
            }

            /// <summary>
            /// Scalar values are copied at this point, and any value never set remains null in the
            /// result.
            /// </summary>
            public RevertScriptGenerationInfo Build()
            {
                return new RevertScriptGenerationInfo(this);
            }
        }
    }

    internal sealed class RevertScriptGenerator : IRevertScriptGenerator
    {
        private readonly ITemplateLibrary _templateLibrary;
        private readonly IRevertScriptWriter _revertScriptWriter;

        public RevertScriptGenerator(ITemplateLibrary templateLibrary, IRevertScriptWriter revertScriptWriter)
        {
            _templateLibrary = templateLibrary;
            _revertScriptWriter = revertScriptWriter;
        }

        /// <summary>
        /// The two public methods differ only in the template group file they load. The Azure
        /// script therefore has the same four parts, rendered from that group's template text.
        /// </summary>
        public void GenerateScript(TextWriter textWriter, RevertScriptGenerationInfo scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("InternalScript.stg");

            _revertScriptWriter.WriteScript(textWriter, templateGroup, scriptGenerationInfo);
        }

        public void GenerateScriptForAzure(TextWriter textWriter, RevertScriptGenerationInfo scriptGenerationInfo)
        {
            var templateGroup = _templateLibrary.GetTemplateGroup("InternalScript_Azure.stg");

            _revertScriptWriter.WriteScript(textWriter, templateGroup, scriptGenerationInfo);
        }
    }

    internal sealed class RevertScriptWriter : IRevertScriptWriter
    {
        private readonly IPostScriptCombiner _postScriptCombiner;
        private readonly IPreScriptCombiner _preScriptCombiner;
        private readonly IInternalScriptPreambleGenerator _preambleGenerator;
        private readonly IManagementBatchRenderer _managementBatchRenderer;
        private readonly IScriptExecutionRenderer _scriptExecutionRenderer;
        private readonly ITransactionalContentWriter _transactionalContentWriter;

        public RevertScriptWriter(
            IPostScriptCombiner postScriptCombiner,
            IPreScriptCombiner preScriptCombiner,
            IInternalScriptPreambleGenerator preambleGenerator,
            IManagementBatchRenderer managementBatchRenderer,
            IScriptExecutionRenderer scriptExecutionRenderer,
            ITransactionalContentWriter transactionalContentWriter)
        {
            _postScriptCombiner = postScriptCombiner;
            _preScriptCombiner = preScriptCombiner;
            _preambleGenerator = preambleGenerator;
            _managementBatchRenderer = managementBatchRenderer;
            _scriptExecutionRenderer = scriptExecutionRenderer;
            _transactionalContentWriter = transactionalContentWriter;
        }

        /// <summary>
        /// The order of these four writes sets the layout of the finished script: preamble first,
        /// pre-scripts ahead of the transactional revert, and post-scripts last.
        /// </summary>
        public void WriteScript(TextWriter textWriter, TemplateGroup templateGroup, RevertScriptGenerationInfo scriptGenerationInfo)
        {
            WriteScriptPreamble(textWriter, templateGroup, scriptGenerationInfo);
            WritePreScripts(textWriter, templateGroup, scriptGenerationInfo);
            WriteTransactionalContent(textWriter, templateGroup, scriptGenerationInfo);
            WritePostScripts(textWriter, templateGroup, scriptGenerationInfo);
        }

        private void WriteScriptPreamble(TextWriter textWriter, TemplateGroup templateGroup, RevertScriptGenerationInfo scriptGenerationInfo)
        {
            var scriptPreambleInfo = scriptGenerationInfo.ScriptPreambleInfo;
            var lastMigrationVersion = scriptGenerationInfo.LastMigrationVersion;
            var settings = scriptGenerationInfo.Settings;

            textWriter.Write(_preambleGenerator.GenerateScriptPreamble(templateGroup, scriptPreambleInfo, lastMigrationVersion, settings));
        }

        private void WritePreScripts(TextWriter textWriter, TemplateGroup templateGroup, RevertScriptGenerationInfo scriptGenerationInfo)
        {
            textWriter.Write(_preScriptCombiner.CombinePreScripts(templateGroup, scriptGenerationInfo.PreScripts));
        }

        /// <summary>
        /// The revert work is passed as a delegate, not a string, so rendering happens only when
        /// the transactional writer invokes it, together with the Auto handling mode. The list
        /// holds a single entry, so truncation and revert SQL travel together as one unit of
        /// content.
        /// </summary>
        private void WriteTransactionalContent(TextWriter textWriter, TemplateGroup templateGroup, RevertScriptGenerationInfo scriptGenerationInfo)
        {
            var transactionalContents = new List<TransactionalContent>
            {
                new TransactionalContent(() => TruncateSnapshotTableAndWriteCorrectionScript(templateGroup, scriptGenerationInfo), TransactionHandlingMode.Auto)
            };

            _transactionalContentWriter.WriteBatchesInSeparateTransactions(textWriter, templateGroup, transactionalContents);
        }

        /// <summary>
        /// The truncation output comes before the revert SQL in the returned text, so those
        /// statements precede the revert statements in the script. The revert SQL is wrapped by the
        /// execution renderer rather than inserted as is.
        /// </summary>
        private string TruncateSnapshotTableAndWriteCorrectionScript(TemplateGroup templateGroup, RevertScriptGenerationInfo scriptGenerationInfo)
        {
            var truncateSnapshotTableContentWithTransaction = _managementBatchRenderer.RenderDatabaseCheckAndSchemaSnapshotTruncation(templateGroup, scriptGenerationInfo.InternalSchemaInfo);
            var revertScriptContentWithTransaction = _scriptExecutionRenderer.Render(templateGroup, scriptGenerationInfo.RevertSql);

            return truncateSnapshotTableContentWithTransaction + revertScriptContentWithTransaction;
        }

        private void WritePostScripts(TextWriter textWriter, TemplateGroup templateGroup, RevertScriptGenerationInfo scriptGenerationInfo)
        {
            textWriter.Write(_postScriptCombiner.CombinePostScripts(templateGroup, scriptGenerationInfo.PostScripts));
        }
    }
}
