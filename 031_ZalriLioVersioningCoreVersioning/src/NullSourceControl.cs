/*
 * Source control that ignores every path it is given, so nothing is checked out.
 */
namespace ZalriLio.Versioning.Core.VersioningProjectFilesystem
{
    using System.Collections.Generic;

    public class NullSourceControl : ISourceControl
    {
        public void CheckoutFilesIfPossible(IEnumerable<string> paths)
        {
        }
    }
}
