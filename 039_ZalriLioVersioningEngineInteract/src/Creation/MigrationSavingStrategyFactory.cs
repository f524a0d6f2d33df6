/*
 * Picks one saving strategy from an injected collection by matching each strategy's StrategyType
 * to the project's MigrationOrderingStrategy setting.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    internal sealed class MigrationSavingStrategyFactory : IMigrationSavingStrategyFactory
    {
        private readonly IReadOnlyCollection<IMigrationSavingStrategy> _strategies;

        public MigrationSavingStrategyFactory(IReadOnlyCollection<IMigrationSavingStrategy> strategies)
        {
            _strategies = strategies;
        }

        public IMigrationSavingStrategy GetStrategy(DatabaseProjectSettings settings)
        {
            // Single throws InvalidOperationException when no registered strategy matches or when
            // more than one does, so each ordering value needs exactly one registered strategy.
            return _strategies.Single(x => x.StrategyType == settings.MigrationOrderingStrategy);
        }
    }
}
