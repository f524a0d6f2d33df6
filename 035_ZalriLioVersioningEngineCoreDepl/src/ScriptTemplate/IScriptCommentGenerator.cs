namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    /// <summary>
    /// Produces common constructs which label and separate regions of scripts, either <see cref="GenerateSqlRegionComment">SQL comments</see>
    /// or <see cref="PadSingleLineSqlComment">single-line SQL comments</see>.
    /// </summary>
    public interface IScriptCommentGenerator
    {
        /// <summary>
        /// Pads a single-line comment, as used for the migration begin and end markers.
        /// </summary>
        string PadSingleLineSqlComment(string input);
        string GenerateSqlRegionComment(string label);
    }
}
