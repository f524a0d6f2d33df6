/*
 * Registers the artifact-generation services with Autofac, each exposed only through its interface
 * with one instance per lifetime scope. Resolving the generation service draws in the preamble
 * factory, which in turn draws in the version provider.
 */
using Autofac;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.PackageScript;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Version;

namespace ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.Container;

public sealed class ArtifactGenerationModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<PackageScriptPreambleInfoFactory>()
            .As<IPackageScriptPreambleInfoFactory>()
            .InstancePerLifetimeScope();

        builder.RegisterType<PackageScriptGenerationService>()
            .As<IPackageScriptGenerationService>()
            .InstancePerLifetimeScope();

        builder.RegisterType<ProductVersionNumberProvider>()
            .As<IProductVersionNumberProvider>()
            .InstancePerLifetimeScope();
    }
}
