/*
 * Holds every registered strategy and returns the one whose StrategyType matches the setting.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Versioning
{
    /// <summary>
    /// Picks the versioning strategy named in the project settings.
    /// </summary>
    internal sealed class MigrationVersioningStrategyFactory : IMigrationVersioningStrategyFactory
    {
        private readonly IReadOnlyCollection<IMigrationVersioningStrategy> _strategies;

        public MigrationVersioningStrategyFactory(IReadOnlyCollection<IMigrationVersioningStrategy> strategies)
        {
            _strategies = strategies;
        }

        public IMigrationVersioningStrategy GetStrategy(DatabaseProjectSettings settings)
        {
            // Single throws InvalidOperationException when no strategy, or more than one, has the
            // setting's type, so each type must be registered exactly once.
            return _strategies.Single(x => x.StrategyType == settings.MigrationVersioningStrategy);
        }
    }
}
