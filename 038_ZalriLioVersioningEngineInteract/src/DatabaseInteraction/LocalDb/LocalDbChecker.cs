using System;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.LocalDb
{
    internal sealed class LocalDbChecker : ILocalDbChecker
    {
        public bool IsLocalInstance(string databaseServer)
        {
            var server = (databaseServer ?? string.Empty).Trim();
            // A protocol prefix such as "np:" may come before the instance name.
            var colon = server.IndexOf(':');
            if (colon >= 0 && colon < server.IndexOf('('))
                server = server.Substring(colon + 1);
            return server.StartsWith(@"(localdb)\", StringComparison.OrdinalIgnoreCase);
        }
    }
}
