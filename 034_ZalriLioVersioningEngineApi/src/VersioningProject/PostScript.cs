/*
 * Names a post-deployment script and holds a delegate that supplies its content. The stream is
 * produced only when a caller invokes StreamSupplier.
 */
using System;
using System.IO;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public sealed class PostScript
    {
#pragma warning disable CA1034
        public string DisplayName { get; }

        public Func<Stream> StreamSupplier { get; }
#pragma warning restore CA1034

        public PostScript(string displayName, Func<Stream> streamSupplier)
        {
            DisplayName = displayName;
            StreamSupplier = streamSupplier;
        }
    }
}
