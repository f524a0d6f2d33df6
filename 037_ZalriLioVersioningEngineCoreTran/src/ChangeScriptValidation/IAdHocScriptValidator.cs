/*
 * Declares a void check of raw SQL against a given SqlDsp and script type name.
 */
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation
{
    public interface IAdHocScriptValidator
    {
        void Validate(string sql, SqlDsp sqlDsp, string scriptType);
    }
}
