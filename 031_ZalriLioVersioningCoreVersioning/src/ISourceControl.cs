/*
 * Asks source control to check out the given file paths, where possible.
 */
namespace ZalriLio.Versioning.Core.VersioningProjectFilesystem
{
    using System.Collections.Generic;

    public interface ISourceControl
    {
        void CheckoutFilesIfPossible(IEnumerable<string> paths);
    }
}
