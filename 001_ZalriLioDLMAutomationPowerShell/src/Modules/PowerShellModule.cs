/*
 * Registers with Autofac the services the PowerShell cmdlets use, after pulling in the compare
 * module's registrations.
 */
using System.Management.Automation;
using Autofac;
using ZalriLio.DLMAutomation.Compare.Modules;
using ZalriLio.DLMAutomation.PowerShell.Logging;
using ZalriLio.DLMAutomation.PowerShell.ParameterParsing;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;

namespace ZalriLio.DLMAutomation.PowerShell.Modules
{
    public class PowerShellModule: Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule<CompareModule>();
			// The configuration manager is built once, from this assembly, when the module loads.
			builder.RegisterInstance(new DefaultConfigurationManager(GetType().Assembly)).As<IConfigurationManager>();
            // Within one lifetime scope the same logger instance answers both ICmdletLog and ILog;
            // its constructor needs a Cmdlet, so one must be resolvable in that scope.
            builder.RegisterType<CmdletLog>().As<ICmdletLog>().As<ILog>().InstancePerLifetimeScope();
            // This and the session state facade are shared for the container's life; registrations
            // without a scope setting get a new instance per resolution.
            builder.RegisterType<MachineInformationGetter>().As<IMachineInformationGetter>().SingleInstance();
            builder.RegisterType<SessionState>().AsSelf();
            builder.RegisterType<SessionStateFacade>().As<ISessionState>().SingleInstance();
            builder.RegisterType<CmdletServices>().AsSelf();
            builder.RegisterType<ZalrilioDatabaseProjectDefender>().AsSelf();
            builder.RegisterType<ObjectParser>().As<IObjectParser>();
            builder.RegisterType<SchemaSourceParser>().As<ISchemaSourceParser>();
        }
    }
}
