/*
 * Contract for running a validation step for a named file and returning its result.
 */
namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation
{
    internal interface ISqlValidationExceptionHandler
    {
        T HandlePossibleException<T>(string filePath, string displayName, System.Func<T> action);
    }
}
