/*
 * Contract for publishing a build artifact either to a NuGet feed, with a source URI and API key,
 * or to a dashboard URI.
 */
using System;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;

namespace ZalriLio.DLMAutomation.Compare.BuildArtifacts.NuGet.PublishToFeed
{
    public interface IBuildArtifactPublisher
    {
        void PublishToNuGet (IBuildArtifact buildArtifact, Uri nugetSource, string apiKey);

        void PublishToDashboard (IBuildArtifact buildArtifact, Uri dashboardUri);
    }
}
