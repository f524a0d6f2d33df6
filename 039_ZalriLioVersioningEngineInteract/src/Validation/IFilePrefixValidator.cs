/*
 * Checks that the given migration scripts all use file prefixes of equal length.
 */
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal interface IFilePrefixValidator
    {
        void ValidateFilePrefixLengthsEqual(IReadOnlyCollection<string> migrationScripts);
    }
}
