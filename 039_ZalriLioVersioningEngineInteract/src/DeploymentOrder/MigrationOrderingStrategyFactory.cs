/*
 * Picks the migration ordering strategy whose StrategyType matches the project setting, from the
 * strategies given at construction.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder
{
	internal sealed class MigrationOrderingStrategyFactory : IMigrationOrderingStrategyFactory
	{
		private readonly IReadOnlyCollection<IMigrationOrderingStrategy> _strategies;

		public MigrationOrderingStrategyFactory(IReadOnlyCollection<IMigrationOrderingStrategy> strategies)
		{
			_strategies = strategies;
		}

		public IMigrationOrderingStrategy GetStrategy(DatabaseProjectSettings settings)
		{
			// Single throws when no strategy, or more than one, has the requested type, so each
			// setting value needs exactly one registered strategy.
			return _strategies.Single(x => x.StrategyType == settings.MigrationOrderingStrategy);
		}
	}
}
