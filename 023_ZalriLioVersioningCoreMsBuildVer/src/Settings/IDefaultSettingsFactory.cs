/*
 * Supplies the DatabaseProjectSettings whose values count as defaults.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
	internal interface IDefaultSettingsFactory
	{
		DatabaseProjectSettings GetDefaultSettings();
	}
}
