/*
 * Wires the cmdlet services into an Autofac container. Load first brings in three other modules,
 * then maps each concrete class to the interface or interfaces that callers ask for, grouped by
 * area: tools, schema comparison and release, release export and import, SQL execution, projects
 * and temporary databases, tests, documentation and packages. None of these registrations sets a
 * lifetime, so Autofac's default applies and each resolve builds a new instance. Classes such as
 * BuildArtifactCreator, ProjectFactory, TemporaryDatabaseProvider and the project builder and
 * build-output reader never create one another; each receives the others through its constructor
 * interfaces from this container.
 */
using System.Data.SqlLocalDb;
using Autofac;
using ZalriLio.Compare.Report;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet.PublishToFeed;
using ZalriLio.DLMAutomation.Compare.Commands;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.DeployRelease;
using ZalriLio.DLMAutomation.Compare.Documentation;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.Filters;
using ZalriLio.DLMAutomation.Compare.Import;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SchemaTesting;
using ZalriLio.DLMAutomation.Compare.SchemaTesting.Export;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;
using ZalriLio.DLMAutomation.Compare.SqlProcessing;
using ZalriLio.DLMAutomation.Compare.Validation;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.MsBuild;
using ZalriLio.DLMAutomation.ReadyRoll.Modules;
using ZalriLio.DLMAutomation.Shared.Modules;
using ZalriLio.SQLLighthouse.WebServer.ApiClient;

namespace ZalriLio.DLMAutomation.Compare.Modules
{
    /// <summary>
    /// Registers the DLM Automation services the cmdlets call, with the shared services, the
    /// MSBuild runner, the migrations-project glue and the dashboard client they rest on. The host
    /// registers the log (ILog) and the configuration manager that names the tools' folder.
    /// </summary>
    public class CompareModule : Autofac.Module
    {
        /// <summary>
        /// Autofac calls this once, when the module is registered with a container builder, before
        /// the container is built.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // The other modules load first. When one of them and a line below register the same
            // service, Autofac hands out the last registration, so the registrations below win.
            builder.RegisterModule<SharedModule>();
            builder.RegisterModule<MsBuildModule>();
            builder.RegisterModule<ReadyRollModule>();

            // The API client, its HTTP handler and its message creator are each registered on
            // their own, so each is resolved separately through its interface.
            builder.RegisterType<ApiClient>().As<IApiClient>();
            builder.RegisterType<HttpHandler>().As<IHttpHandler>();
            builder.RegisterType<MessageCreator>().As<IMessageCreator>();
            builder.RegisterType<DefaultHtmlReportGenerator>().As<IHtmlReportGenerator>();
            // These two are the LocalDB API and provider types from the System.Data.SqlLocalDb
            // library, registered behind their interfaces.
            builder.RegisterType<SqlLocalDbApi>().As<ISqlLocalDbApi>();
            builder.RegisterType<SqlLocalDbProvider>().As<ISqlLocalDbProvider>();

            // The command-line tools and where they are.
            builder.RegisterType<ZalrilioToolLocator>().As<IZalrilioToolLocator>().As<ReadyRoll.IReadyRollLocator>();
            // One runner class serves four interfaces. Because no lifetime is set, each of those
            // interfaces still resolves to its own runner instance.
            builder.RegisterType<ZalrilioToolRunner>().As<ICompareRunner>().As<IDataCompareRunner>().As<IDataGeneratorRunner>().As<IDocRunner>();
            builder.RegisterType<LicensingFacade>().As<ILicensingFacade>();

            // Schema sources, comparison and release.
            builder.RegisterType<SqlCompareOptionsParser>().As<ISqlCompareOptionsParser>();
            // SchemaUpdater's update path uses this filter provider, the options parser above, the
            // update generator below and the SQL executor. Changing any of those registrations
            // changes how updates are made.
            builder.RegisterType<FilterProvider>().As<IFilterProvider>();
            builder.RegisterType<StaticDataTableNameProvider>().As<IStaticDataTableNameProvider>();
            builder.RegisterType<CompareUpdateGenerator>().As<ICompareUpdateGenerator>();
            builder.RegisterType<SchemaEqualityChecker>().As<ISchemaEqualityChecker>();
            builder.RegisterType<ScriptsFolderGenerator>().As<IScriptsFolderGenerator>();
            // The updater builds its update script from a scripts folder and runs it against the
            // target database.
            builder.RegisterType<SchemaUpdater>().As<ISchemaUpdater>();
            builder.RegisterType<DatabaseConnectionValidator>().As<IDatabaseConnectionValidator>();
            builder.RegisterType<SchemaSourceValidator>().As<ISchemaSourceValidator>();
            builder.RegisterType<SqlSourceControlReleaseArtifactGenerator>().As<ISqlSourceControlReleaseArtifactGenerator>();
            builder.RegisterType<ZalrilioDatabaseReleaseArtifactGenerator>().As<IZalrilioDatabaseReleaseArtifactGenerator>();
            builder.RegisterType<DatabaseReleaseExecutor>().As<IDatabaseReleaseExecutor>();
            builder.RegisterType<ZalrilioDatabaseReleaseArtifactExecutor>().As<IZalrilioDatabaseReleaseArtifactExecutor>();
            builder.RegisterType<ZalrilioDatabaseReleaseChecker>().As<IZalrilioDatabaseReleaseChecker>();
            builder.RegisterType<DatabaseSchemaSynchronizer>().As<IDatabaseSchemaSynchronizer>();

            // Release export and import.
            builder.RegisterType<DatabaseReleaseExporter>().AsSelf();
            // AsSelf exposes this class only by its concrete type, so consumers must ask for the
            // class itself; no interface resolves to it. The same holds for the database release
            // exporter just above.
            builder.RegisterType<ZalrilioDatabaseReleaseArtifactExporter>().AsSelf();
            builder.RegisterType<ReleaseArtifactExporter>().As<IReleaseArtifactExporter>();
            builder.RegisterType<DatabaseReleaseImporter>().As<IDatabaseReleaseImporter>();
            builder.RegisterType<ZalrilioDatabaseReleaseArtifactImporter>().As<IZalrilioDatabaseReleaseArtifactImporter>();
            builder.RegisterType<ReleaseArtifactImporter>().As<IReleaseArtifactImporter>();

            // SQL execution.
            builder.RegisterType<SqlExecutor>().As<ISqlExecutor>();
            builder.RegisterType<SqlExecutorLogger>().As<ISqlExecutorLogger>();
            builder.RegisterType<SqlUpdateScriptParser>().As<ISqlUpdateScriptParser>();

            // Projects, temporary databases and validation.
            builder.RegisterType<ProjectFactory>().As<IProjectFactory>();
            // Picks the artifact type from the project's runtime type; a project type it does not
            // know ends the command.
            builder.RegisterType<BuildArtifactCreator>().As<IBuildArtifactCreator>();
            // Its constructor takes IEmptyDatabaseProvider, so it depends on the
            // EmptyDatabaseProvider registration below.
            builder.RegisterType<TemporaryDatabaseProvider>().As<ITemporaryDatabaseProvider>();
            // Builds a migrations project with MSBuild against a shadow database taken from the
            // IDatabase it is given.
            builder.RegisterType<ZalrilioDatabaseProjectBuilder>().As<IZalrilioDatabaseProjectBuilder>();
            // Takes the project factory registered above and a file system. It reads the package
            // script and snapshot back after a build.
            builder.RegisterType<ZalrilioDatabaseProjectBuildOutputAppender>().As<IZalrilioDatabaseProjectBuildOutputAppender>();
            builder.RegisterType<DatabaseNameProvider>().As<IDatabaseNameProvider>();
            builder.RegisterType<LocalDbConnector>().As<ILocalDbConnector>();
            builder.RegisterType<DatabaseProvider>().As<IDatabaseProvider>();
            builder.RegisterType<EmptyDatabaseProvider>().As<IEmptyDatabaseProvider>();
            builder.RegisterType<ProjectBuilder>().As<IProjectBuilder>();
            // The validators come after the builders and database providers they are used with;
            // Autofac does not depend on the order of registration within one module.
            builder.RegisterType<DiskBackedProjectValidator>().As<IDiskBackedProjectValidator>();
            builder.RegisterType<ProjectValidator>().As<IProjectValidator>();

            // Tests.
            builder.RegisterType<TestDataGenerator>().As<ITestDataGenerator>();
            builder.RegisterType<TestResultsParser>().As<ITestResultsParser>();
            builder.RegisterType<SchemaSourceTester>().As<ISchemaSourceTester>();
            builder.RegisterType<TestResultsExporter>().As<ITestResultsExporter>();

            // Documentation.
            builder.RegisterType<HtmlLoader>().As<IHtmlLoader>();
            builder.RegisterType<TreePageUpdater>().As<ITreePageUpdater>();
            builder.RegisterType<SqlDocHtmlRewriter>().As<ISqlDocHtmlRewriter>();
            builder.RegisterType<SqlDocProjectWriter>().As<ISqlDocProjectWriter>();
            builder.RegisterType<DocumentationGenerator>().As<IDocumentationGenerator>();
            builder.RegisterType<SchemaDocumentationFactory>().As<ISchemaDocumentationFactory>();
            builder.RegisterType<ValidatedSchemaDocumenter>().As<IValidatedSchemaDocumenter>();

            // Build artifacts (packages).
            builder.RegisterType<BuildArtifactMetadataSerializer>().As<IBuildArtifactMetadataSerializer>();
            builder.RegisterType<DatabasePackageBuilderProvider>().As<IDatabasePackageBuilderProvider>();
            builder.RegisterType<NuGetPackageCreator>().As<INuGetPackageCreator>();
            builder.RegisterType<DatabasePackageExporter>().As<IDatabasePackageExporter>();
            builder.RegisterType<ZalrilioDatabaseBuildArtifactExporter>().As<IZalrilioDatabaseBuildArtifactExporter>();
            builder.RegisterType<BuildArtifactToFolderExporter>().As<IBuildArtifactToFolderExporter>();
            builder.RegisterType<BuildArtifactExporter>().As<IBuildArtifactExporter>();
            builder.RegisterType<BuildArtifactImporter>().As<IBuildArtifactImporter>();
            builder.RegisterType<BuildArtifactPublisher>().As<IBuildArtifactPublisher>();
        }
    }
}
