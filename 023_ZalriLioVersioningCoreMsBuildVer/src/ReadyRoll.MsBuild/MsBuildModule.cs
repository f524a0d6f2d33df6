using Autofac;
using Microsoft.Build.Locator;
using ReadyRoll.MsBuild.Contracts;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject.Container;
using ZalriLio.Versioning.Engine.Api;

namespace ReadyRoll.MsBuild
{
	/// <summary>
	/// Joins the engine to MSBuild for one host: the host's output (as build output and as logger),
	/// the .sqlproj settings services and the database project provider.
	/// </summary>
	public class MsBuildModule : Module
	{
		private readonly IBuildOutput _buildOutput;

		public MsBuildModule(IBuildOutput buildOutput)
		{
			_buildOutput = buildOutput;
			// MSBuild's assemblies are the installed SDK's; they must be located before any is loaded.
			if (!MSBuildLocator.IsRegistered && MSBuildLocator.CanRegister)
			{
				MSBuildLocator.RegisterDefaults();
			}
		}

		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterInstance(_buildOutput).As<IBuildOutput>().As<ILogger>().ExternallyOwned();
			builder.RegisterModule<MsBuildVersioningProjectModule>();
			builder.RegisterType<DatabaseProjectProvider>().As<IDatabaseProjectProvider>().InstancePerLifetimeScope();
		}
	}
}
