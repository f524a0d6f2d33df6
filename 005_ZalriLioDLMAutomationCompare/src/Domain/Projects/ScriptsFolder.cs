/*
 * In-memory snapshot of a scripts folder, with file contents as bytes keyed by string, usable both
 * as a schema source and as a project. The files and the description must be non-null, and Accept
 * also requires a visitor, which it sends to VisitScriptsFolder. ToString and ProjectDescription
 * both come from the description.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.Domain.Projects
{
    [Serializable]
    public sealed class ScriptsFolder : ISchemaSource, IProject
    {
        public readonly IReadOnlyDictionary<string, byte[]> Files;

        public ScriptsFolder(IReadOnlyDictionary<string, byte[]> files, SchemaSourceDescription description, DateTimeOffset timestamp)
        {
            Guard.ArgumentNotNull(files, nameof(files));
            Guard.ArgumentNotNull(description, nameof(description));

            Files = files;
            Description = description;
            Timestamp = timestamp;
        }

        public T Accept<T>(SchemaSourceVisitor<T> visitor)
        {
            Guard.ArgumentNotNull(visitor, nameof(visitor));

            return visitor.VisitScriptsFolder(this);
        }

        public SchemaSourceDescription Description { get; private set; }

        public DateTimeOffset Timestamp { get; private set; }

        public override string ToString()
        {
            return Description.ToString();
        }
        
        public string ProjectDescription => Description.ToString();
        /// <summary>
        /// Name is the last segment of the description's path, so a path of C:\src\db gives db.
        /// </summary>
        public string Name => new DirectoryInfo(Description.Path).Name;
    }
}
