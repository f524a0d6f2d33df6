/*
 * Contract deriving a Guid from a namespace Guid and a name.
 */
using System;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    public interface IDeterministicGuidGenerator
    {
        Guid Create(Guid namespaceId, string name);
    }
}
