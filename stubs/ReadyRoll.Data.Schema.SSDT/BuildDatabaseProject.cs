// Stand-in for the migrations project build task of ReadyRoll.Data.Schema.SSDT.targets: deploys the shadow database, writes the package script and the snapshot package through the engine's own services.
using System;
using System.IO;
using System.Threading;
using Autofac;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using ReadyRoll.MsBuild;
using ReadyRoll.MsBuild.Contracts;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.DatabaseRefresh;
using ZalriLio.Versioning.Core.EngineFacade;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;
using ZalriLio.Versioning.Core.SnapshotPackaging;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Interaction.ArtifactGeneration.PackageScript;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ReadyRoll.Data.Schema.SSDT
{
    /// <summary>
    /// Reads the project's settings from the build's project, deploys the project to the shadow
    /// database the Shadow* properties name, then writes the package script and the snapshot
    /// package. An engine error is logged as the build's error, which fails the target. The
    /// engine's output goes to the build's log. Internal (MSBuild finds it all the same), so that
    /// importing the module, which lists the library's public types, needs no MSBuild assembly
    /// before MSBuildLocator has registered them.
    /// </summary>
    internal class BuildDatabaseProject : Task, IBuildOutput
    {
        public string ShadowServer { get; set; }

        public string ShadowUserName { get; set; }

        public string ShadowPassword { get; set; }

        [Required]
        public string DatabaseName { get; set; }

        [Required]
        public string PackageScript { get; set; }

        [Required]
        public string Snapshot { get; set; }

        public override bool Execute()
        {
            using (var scope = EngineContainer.Instance.BeginLifetimeScope(builder => builder.RegisterModule(new MsBuildModule(this))))
            {
                try
                {
                    var projectInstance = scope.Resolve<IProjectInstanceProvider>().GetProjectInstance(BuildEngine);
                    var properties = new ProjectPropertyRetriever(projectInstance.GetPropertyValue);
                    var connectionDetails = scope.Resolve<IConnectionDetailsProvider>();
                    var shadowConnectionString = connectionDetails.GetShadowConnectionString(properties,
                        new DatabaseConnectionParameters { Server = ShadowServer, UserName = ShadowUserName, Password = ShadowPassword },
                        new DatabaseConnectionParameters());
                    var shadow = scope.Resolve<IDatabaseConnectionInfoFactory>()
                        .GetConnectionProperties(shadowConnectionString, connectionDetails.GetShadowDatabaseName(properties));
                    var project = scope.Resolve<IDatabaseProjectProvider>().CreateDatabaseProject(projectInstance.Directory, null, shadow, projectInstance);

                    scope.Resolve<IShadowDeploymentService>().DeployShadowDatabase(project, CancellationToken.None, scope.Resolve<ISqlCmdLoggingStrategy>(), null);

                    var parsedScripts = scope.Resolve<IScriptsLoader>().LoadAndParseAndValidateScripts(
                        new ProjectFileSystemInfo(project.ProjectRootFolder.FullName, project.Settings),
                        new ValidationDatabaseInfo(DatabaseName, project.SqlDsp), project.Settings);
                    Directory.CreateDirectory(Path.GetDirectoryName(PackageScript));
                    using (var writer = new StreamWriter(PackageScript))
                    {
                        scope.Resolve<IPackageScriptGenerationService>().GeneratePackageDeploymentScript(
                            writer, parsedScripts, project.Settings, DatabaseName, project.SqlDsp, false);
                    }

                    var snapshot = scope.Resolve<ICompareSnapshotGenerator>().GenerateSnapshotFromDatabase(project);
                    try
                    {
                        scope.Resolve<ISnapshotPackage>().Generate(Snapshot, snapshot);
                    }
                    finally
                    {
                        snapshot.Delete();
                    }
                }
                catch (Exception e)
                {
                    Log.LogErrorFromException(e);
                }
            }
            return !Log.HasLoggedErrors;
        }

        public void Detailed(string message)
        {
            Log.LogMessage(MessageImportance.Low, message);
        }

        public void Info(string message)
        {
            Log.LogMessage(MessageImportance.Normal, message);
        }

        public void Warn(string message)
        {
            Log.LogWarning(message);
        }

        public void Warn(string filePath, string message)
        {
            Log.LogWarning(null, null, null, filePath, 0, 0, 0, 0, message);
        }

        public void Error(string message)
        {
            Log.LogError(message);
        }

        public void Error(string message, Exception e)
        {
            Log.LogError(message);
        }

        public void Error(string filePath, string message, int line = 0, int column = 0)
        {
            Log.LogError(null, null, null, filePath, line, column, 0, 0, message);
        }

        public void UnexpectedException(string message, Exception e, string filePath = null)
        {
            Log.LogError(null, null, null, filePath, 0, 0, 0, 0, message);
        }
    }
}
