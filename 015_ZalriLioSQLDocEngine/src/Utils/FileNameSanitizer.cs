using System.Text;

namespace ZalriLio.SQLDoc.Engine.Utils
{
    /// <summary>
    /// Makes a name safe as a file or folder name on any file system the output may be copied to.
    /// </summary>
    public static class FileNameSanitizer
    {
        private const string c_UnsafeCharacters = "<>:\"/\\|?*";

        /// <summary>
        /// Each character Windows forbids in a file name (including control characters) becomes an
        /// underscore, and trailing dots and spaces, which Windows drops, are removed. A name left
        /// empty becomes a single underscore.
        /// </summary>
        public static string Sanitize(string name)
        {
            var result = new StringBuilder(name ?? string.Empty);
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] < ' ' || c_UnsafeCharacters.IndexOf(result[i]) >= 0)
                {
                    result[i] = '_';
                }
            }
            string sanitized = result.ToString().TrimEnd('.', ' ');
            return sanitized.Length == 0 ? "_" : sanitized;
        }
    }
}
