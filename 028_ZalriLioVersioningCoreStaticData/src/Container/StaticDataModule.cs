/*
 * Registers the static data synchronizer with Autofac so each lifetime scope reuses one instance.
 */
using Autofac;
using ReadyRoll.Comparison.Facade;

namespace ZalriLio.Versioning.Core.StaticData.Container
{
	public class StaticDataModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<StaticDataSynchronizer>().As<IStaticDataSynchronizer>().InstancePerLifetimeScope();
		}
	}
}
