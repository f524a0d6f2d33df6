namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.Markdown
{
    internal static class MarkdownHelper
    {
        /// <summary>
        /// The link from the page at fromPath to toPath, both relative to the output root, e.g.
        /// from "Server/index.md" to "Images/logo.png" gives "../Images/logo.png".
        /// </summary>
        public static string GenerateRelativePath(string fromPath, string toPath)
        {
            return Utilities.GetRelativePathBetweenFiles(fromPath, toPath);
        }
    }
}
