/*
 * Reads database-project settings out of an MSBuild project. Every public entry point (a file
 * path, an evaluated Project or a ProjectInstance) ends in the same private pipeline. The
 * properties are mapped into a fresh MsBuildDatabaseProjectSettings, each injected legacy handler
 * may then adjust that object, and the converter produces the DatabaseProjectSettings returned to
 * the caller. A path is first resolved to a Project through the locator, so the path overload and
 * the Project overload share all later steps.
 */
using System.Collections.Generic;

using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;

using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	internal sealed class MsBuildSettingsLoader : ISettingsLoader, IMsBuildSettingsLoader
	{
		private readonly IMsBuildProjectLocator _projectLocator;
		private readonly IReadOnlyCollection<ILegacyPropertyHandler> _legacyPropertyHandlers;
		private readonly IMsBuildSettingsConverter _msBuildSettingsConverter;

		public MsBuildSettingsLoader(
			IMsBuildProjectLocator projectLocator,
			IReadOnlyCollection<ILegacyPropertyHandler> legacyPropertyHandlers,
			IMsBuildSettingsConverter msBuildSettingsConverter)
		{
			_projectLocator = projectLocator;
			_legacyPropertyHandlers = legacyPropertyHandlers;
			_msBuildSettingsConverter = msBuildSettingsConverter;
		}


		public DatabaseProjectSettings LoadSettings(string filePath)
		{
			var project = _projectLocator.GetMsBuildProjectFromPath(filePath);

			return LoadSettings(project);
		}

		public DatabaseProjectSettings LoadSettings(Project project)
		{
			var msBuildProjectMapper = MsBuildProjectMapper.From(project);

			return LoadSettings(msBuildProjectMapper);
		}

		public DatabaseProjectSettings LoadSettings(ProjectInstance projectInstance)
		{
			var msBuildProjectMapper = MsBuildProjectMapper.From(projectInstance);

			return LoadSettings(msBuildProjectMapper);
		}

		private DatabaseProjectSettings LoadSettings(MsBuildProjectMapper msBuildProjectMapper)
		{
			var msBuildSettings = new MsBuildDatabaseProjectSettings();

			msBuildProjectMapper.MapTo(msBuildSettings);

			// Handlers run after mapping and before conversion, so they see the raw property
			// values and their changes reach the converted result; with no handlers registered
			// this step does nothing.
			ApplyLegacyPropertyHandling(msBuildSettings);

			return _msBuildSettingsConverter.Convert(msBuildSettings);
		}

		private void ApplyLegacyPropertyHandling(MsBuildDatabaseProjectSettings settings)
		{
			foreach (var handler in _legacyPropertyHandlers)
			{
				handler.HandleLegacyPropertiesOnLoad(settings);
			}
		}
	}
}
