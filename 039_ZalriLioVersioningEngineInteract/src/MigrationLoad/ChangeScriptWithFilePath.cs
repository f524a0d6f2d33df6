/*
 * Pairs a loaded script of any type with the path of the file it was read from; both values are
 * fixed at construction.
 */
namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
    internal sealed class ChangeScriptWithFilePath<T>
    {
        public ChangeScriptWithFilePath(string filePath, T script)
        {
            FilePath = filePath;
            Script = script;
        }

        public string FilePath { get; }
        public T Script { get; }
    }
}
