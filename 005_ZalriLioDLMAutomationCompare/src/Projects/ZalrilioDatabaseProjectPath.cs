using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    /// <summary>
    /// Points to a migrations project's .sqlproj file on disk.
    /// </summary>
    public sealed class ZalrilioDatabaseProjectPath : IProjectPath
    {
        public ZalrilioDatabaseProjectPath(string path)
        {
            Guard.ArgumentNotNull(path, nameof(path));

            Path = path;
        }

        public string Path { get; }

        public override string ToString()
        {
            return Path;
        }
    }
}
