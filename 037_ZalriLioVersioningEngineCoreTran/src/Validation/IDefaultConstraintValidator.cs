/*
 * Declares default-constraint checks on a parsed script; one returns the ConstraintProperties it
 * finds invalid, and the other returns nothing.
 */
using System.Collections.Generic;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    public interface IDefaultConstraintValidator
    {
        void ThrowIfInvalid(TSqlScript script);
        IReadOnlyCollection<ConstraintProperties> FindInvalidConstraints(TSqlScript script);
    }
}
