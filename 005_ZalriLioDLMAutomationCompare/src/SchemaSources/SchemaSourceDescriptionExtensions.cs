/*
 * Derives a short display name from a description: the database name, the file name or the last
 * folder segment, depending on the type.
 */
using System;
using System.IO;
using System.Linq;

namespace ZalriLio.DLMAutomation.Compare.SchemaSources
{
    static class SchemaSourceDescriptionExtensions
    {
        internal static string GetShortName(this SchemaSourceDescription description)
        {
            switch (description.Type)
            {
                case SchemaSourceType.Database:
                    return description.Database;
                case SchemaSourceType.PackageFile:
                    return Path.GetFileName(description.Path);
                case SchemaSourceType.ScriptsFolder:
                    // Splits on the platform separator and drops empty segments, so a trailing
                    // separator still gives the folder name: "C:\a\b\" gives "b". If no segment
                    // remains, the whole path is returned.
                    return description.Path.Split(new[]{Path.DirectorySeparatorChar}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? description.Path;
                case SchemaSourceType.Package:
                    return "database package";
                default:
                    // Unlike ToString, an unknown type throws here instead of producing text.
                    throw new NotSupportedException("Unhandled description type: " + description.Type);
            }
        }
    }
}
