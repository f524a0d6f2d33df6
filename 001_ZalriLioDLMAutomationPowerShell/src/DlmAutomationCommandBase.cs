/*
 * Base for cmdlet classes. Per cmdlet instance, it builds an Autofac lifetime scope that registers
 * PowerShellModule, the cmdlet itself and its TImpl, and hands that scope to CommandBase as the
 * service provider. The scope is created on the first CreateExecutionScope call and reused after
 * that. Because TImpl is registered per lifetime scope, the cmdlet's calls share one TImpl
 * instance. Tests can add or replace registrations through RegisterOverrideModules, which runs
 * after everything else.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Autofac;
using ZalriLio.DLMAutomation.PowerShell.Modules;

namespace ZalriLio.DLMAutomation.PowerShell
{
    public abstract class DlmAutomationCommandBase<TSelf, TImpl> : ZalriLio.PowerShell.CommandBase<TSelf, TImpl>
        where TSelf : ZalriLio.PowerShell.CommandBase<TSelf, TImpl>, new()
        where TImpl : DlmAutomationCommandImpl<TSelf>
    {
        /// <summary>
        /// The cast goes through object because the compiler won't convert this to the type
        /// parameter directly; the as-cast yields null if the runtime type isn't TSelf.
        /// </summary>
        private TSelf Self => (object)this as TSelf;

        private readonly IContainer _container;
        private readonly Lazy<ILifetimeScope> _executionScope;

        [Obsolete("Should only be used for testing")]
        public static Action<ContainerBuilder> RegisterOverrideModules = builder => { };

        protected DlmAutomationCommandBase()
        {
            // Build an empty container from which we'll create execution scopes.
            // Forcing a build then begin-scope pattern to prevent lazily initialized instances from being
            // treated as singletons.
            _container = new ContainerBuilder().Build();

            _executionScope = new Lazy<ILifetimeScope>(() => _container.BeginLifetimeScope(RegisterModules));
        }

        protected override IServiceProvider CreateExecutionScope()
        {
            return (IServiceProvider)_executionScope.Value;
        }

        private void RegisterModules(ContainerBuilder builder)
        {
            builder.RegisterModule<PowerShellModule>();

            builder.RegisterType<TImpl>().InstancePerLifetimeScope();
            // Registering the running cmdlet instance lets TImpl's constructor receive it either
            // as TSelf or as Cmdlet.
            builder.RegisterInstance(Self).As<TSelf>().As<Cmdlet>();

            RegisterOverrideModules(builder);
        }

        public override void Dispose(bool disposing)
        {
            // Releases the container only on an explicit Dispose, not on the finalizer path.
            if (disposing)
                _container.Dispose();
        }
    }
}
