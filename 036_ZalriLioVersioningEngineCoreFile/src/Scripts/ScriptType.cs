namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    // This is the same as Api.ScriptType but we can't use the Api.ScriptType
    // because it's used in conjunction with Sql.ParsingModels.Statement
    // and those are ambiguous if/when you use both namespaces
    public enum ScriptType
    {
        /// <summary>
        /// Unknown is the default value and is used when a file matches no category.
        /// </summary>
        Unknown,
        DeployOnce,
        DeployChanges,
        SchemaObject
    }
}
