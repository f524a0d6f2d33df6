/*
 * Classifies a script batch as executable, or as holding only SET and USE statements of one of two
 * kinds.
 */
namespace ZalriLio.Versioning.Engine.Api.Validation
{
    public enum BatchType
    {
        Executable,
        SetOnOffAndUseStatementsOnly,
        PredicateSetAndUseStatementsOnly
    }
}
