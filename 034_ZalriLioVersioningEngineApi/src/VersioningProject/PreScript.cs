/*
 * Names a pre-deployment script and holds a delegate that supplies its content. No stream exists
 * until a caller invokes StreamSupplier.
 */
using System;
using System.IO;

namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public sealed class PreScript
    {
#pragma warning disable CA1034
        public string DisplayName { get; }

        public Func<Stream> StreamSupplier { get; }
#pragma warning restore CA1034

        public PreScript(string displayName, Func<Stream> streamSupplier)
        {
            DisplayName = displayName;
            StreamSupplier = streamSupplier;
        }
    }
}
