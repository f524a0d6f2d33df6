namespace ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts
{
    /// <summary>
    /// A release that can be exported, imported and used: a scripts-folder release or a
    /// migrations-project release.
    /// </summary>
    public interface IReleaseArtifact
    {
    }
}
