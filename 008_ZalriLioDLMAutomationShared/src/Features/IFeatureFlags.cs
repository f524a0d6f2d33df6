namespace ZalriLio.DLMAutomation.Shared.Features
{
    public interface IFeatureFlags
    {
        /// <summary>
        /// Whether Zalrilio Database Projects (.sqlproj files) are detected as inputs.
        /// </summary>
        bool DetectZalrilioDatabaseProjects();
    }
}
