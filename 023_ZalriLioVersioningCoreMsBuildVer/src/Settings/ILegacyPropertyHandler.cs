/*
 * Contract for handlers that adjust old-style properties on load and name properties to delete on
 * save.
 */
using System.Collections.Generic;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	internal interface ILegacyPropertyHandler
	{
		IEnumerable<string> PropertiesToRemoveOnUpdate { get; }

		void HandleLegacyPropertiesOnLoad(MsBuildDatabaseProjectSettings settings);
	}
}
