/*
 * Selects, from the validators supplied at construction, the one whose StrategyType matches the
 * project's migration ordering strategy.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal sealed class MigrationFileAndFolderValidatorFactory : IMigrationFileAndFolderValidatorFactory
    {
        private readonly IReadOnlyCollection<IMigrationFileAndFolderValidator> _validators;

        public MigrationFileAndFolderValidatorFactory(IReadOnlyCollection<IMigrationFileAndFolderValidator> validators)
        {
            _validators = validators;
        }

        /// <summary>
        /// Single throws when no validator matches or when more than one does, so each strategy in
        /// use needs exactly one registered validator.
        /// </summary>
        public IMigrationFileAndFolderValidator GetValidator(DatabaseProjectSettings settings) =>
            _validators.Single(x => x.StrategyType == settings.MigrationOrderingStrategy);
    }
}
