/*
 * Declares running a deferred action and returning its result, given a file path and a display
 * name.
 */
using System;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation
{
    internal interface ISqlValidationExceptionHandler
    {
        T HandlePossibleException<T>(string filePath, string displayName, Func<T> action);
    }
}
