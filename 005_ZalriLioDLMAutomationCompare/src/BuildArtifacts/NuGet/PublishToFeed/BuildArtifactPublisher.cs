/*
 * Publishes a build artifact either to a NuGet feed or to a dashboard web service. Both paths
 * share GetNuGetPackage, which lays the artifact out in a temporary folder and packs it into
 * in-memory NuGet bytes. The feed path pushes those bytes through NuGet's package server, while
 * the dashboard path streams them to the API client. Failures on each path become terminating
 * errors with tidied messages, and only a successful dashboard send is reported as product usage.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts.Folder;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.SQLLighthouse.WebServer.ApiClient;
using AdditionalSchemaInformation = ZalriLio.SQLLighthouse.WebServer.ApiClient.AdditionalSchemaInformation;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet.PublishToFeed
{
    internal class BuildArtifactPublisher : IBuildArtifactPublisher
    {
        private static readonly Assembly CurrentAssembly = typeof(BuildArtifactPublisher).Assembly;

        private static readonly string UserAgent = $"{CurrentAssembly.GetProductName()} v{CurrentAssembly.GetFileVersion()}";

        //based on nuget csRedirectPackageHandler.SendPackageHttpCore timeout handling
        private static readonly int Timeout = Convert.ToInt32(TimeSpan.FromMinutes(5).TotalMilliseconds);

        private readonly IApiClient _dashboardApiClient;
        private readonly ILog _log;
        private readonly IProductUsageReporter _productUsageReporter;
        private readonly INuGetPackageCreator _nuGetPackageCreator;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IBuildArtifactToFolderExporter _buildArtifactToFolderExporter;

        public BuildArtifactPublisher(IApiClient dashboardApiClient, ILog log, IProductUsageReporter productUsageReporter, INuGetPackageCreator nuGetPackageCreator, ITemporaryFolderFactory temporaryFolderFactory, IBuildArtifactToFolderExporter buildArtifactToFolderExporter)
        {
            _dashboardApiClient = dashboardApiClient;
            _log = log;
            _productUsageReporter = productUsageReporter;
            _nuGetPackageCreator = nuGetPackageCreator;
            _temporaryFolderFactory = temporaryFolderFactory;
            _buildArtifactToFolderExporter = buildArtifactToFolderExporter;
        }

        public void PublishToNuGet(IBuildArtifact buildArtifact, Uri nugetSource, string apiKey)
        {
            Guard.ArgumentNotNull(buildArtifact, "databasePackage");
            Guard.ArgumentNotNull(nugetSource, nameof(nugetSource));

            // File URIs, including local and UNC feed paths, are refused before any proxy or
            // server setup.
            if (nugetSource.IsFile)
            {
                throw new NotSupportedException("Publishing to file system is not supported.");
            }

            // NuGet.Core looks up the proxy as on .NET Framework.
            FrameworkWebProxy.Install();
            var packageServer = new global::NuGet.PackageServer(nugetSource.ToString(), UserAgent);

            _log.Info($@"Publishing database package to '{nugetSource}'.");

            try
            {
                // Building the package sits inside the try, so a failure while exporting or
                // packing is also reported as a publish failure.
                var nuGetPackage = GetNuGetPackage(buildArtifact);

                using (var packageStream = new MemoryStream(nuGetPackage.Contents))
                {
                    // The same bytes are read back as a package object for the push, with their
                    // length passed alongside.
                    var package = new global::NuGet.ZipPackage(packageStream);
                    packageServer.PushPackage(apiKey,
                        package,
                        nuGetPackage.Contents.Length,
                        Timeout,
                        false);
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;

                // Drops one period when the message ends in two, e.g. "Upload failed.." becomes
                // "Upload failed.".
                if (message.EndsWith(".."))
                {
                    message = message.Substring(0, message.Length - 1);
                }

                throw TerminatingException.New(CoreErrors.NuGetPublishFailure, ex, buildArtifact, message);
            }

            _log.Info($"Published '{buildArtifact}' to '{nugetSource}'.");
        }

        private NuGetPackage GetNuGetPackage(IBuildArtifact buildArtifact)
        {
            // The package bytes are produced before the temporary folder is disposed, so nothing
            // returned depends on that folder.
            using (var tempFolder = _temporaryFolderFactory.CreateFolder())
            {
                _buildArtifactToFolderExporter.Export(buildArtifact, tempFolder.FullPath);

                return _nuGetPackageCreator.CreateFromFolder(tempFolder.FullPath, buildArtifact.Id, buildArtifact.Version, buildArtifact.PackageDescription);
            }
        }

        public void PublishToDashboard(IBuildArtifact buildArtifact, Uri dashboardUri)
        {
            // The package id and version go along with the upload as schema information.
            var additionalSchemaInformation = new AdditionalSchemaInformation
                                              {
                                                  PackageId = buildArtifact.Id,
                                                  PackageVersion = buildArtifact.Version
                                              };
            try
            {
                // Each send uses a fresh Guid, so repeated publishes of the same artifact share no
                // identifier.
                using (var nugetStream = new MemoryStream(GetNuGetPackage(buildArtifact).Contents))
                    _dashboardApiClient.SchemaDeclaration(Guid.NewGuid(), "DLM Automation", nugetStream, additionalSchemaInformation, dashboardUri);
            }
            catch (ApiClientUnexpectedErrorException ex)
            {
                // Unexpected errors report the HTTP status both as a number and by name, e.g. 500
                // and InternalServerError.
                throw TerminatingException.New(ZalriLioToolErrors.DashboardUnexpectedError, ex, dashboardUri, (int) ex.HttpStatusCode, ex.HttpStatusCode);
            }
            catch (ApiClientException ex)
            {
                // TrimEnd removes every trailing period, e.g. "Not found.." becomes "Not found".
                var message = ex.Message.TrimEnd('.');
                throw TerminatingException.New(ZalriLioToolErrors.DashboardGeneralError, ex, dashboardUri, ex.Error.ToString(), message);
            }

            // Reached only when no exception escaped the send, so usage is reported only for
            // successful publishes.
            _log.Verbose("Successfully sent package to DLM Dashboard.");
            _productUsageReporter.ReportProductUsage(ProductUsageType.PublishDatabasePackageToDlmDashboard);
        }
    }
}
