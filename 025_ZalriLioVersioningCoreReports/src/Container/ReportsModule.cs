/*
 * Registers the report and script generators with an Autofac container, each shared within one
 * lifetime scope. Four are exposed through their interfaces, so consumers can depend on the
 * abstraction.
 */
using Autofac;

namespace ZalriLio.Versioning.Core.Reports.Container
{
    public sealed class ReportsModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DriftAnalysisReportGenerator>()
                .As<IDriftAnalysisReportGenerator>()
                .InstancePerLifetimeScope();

            // No As call here, so this generator is registered only as its own concrete type and
            // must be resolved by that class rather than by an interface.
            builder.RegisterType<DeployPreviewReportGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<ResyncScriptGenerator>()
                .As<IResyncScriptGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<OctopusReportGenerator>()
                .As<IOctopusReportGenerator>()
                .InstancePerLifetimeScope();

            builder.RegisterType<HtmlReportGenerator>()
                .As<IHtmlReportGenerator>()
                .InstancePerLifetimeScope();
        }
    }
}
