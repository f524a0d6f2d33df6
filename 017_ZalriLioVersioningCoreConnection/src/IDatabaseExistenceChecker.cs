/*
 * Reports whether the database described by a DatabaseConnectionInfo exists, in synchronous and
 * cancellable asynchronous forms.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZalriLio.Versioning.Core.Connections
{
    public interface IDatabaseExistenceChecker
    {
        bool DatabaseExists(DatabaseConnectionInfo connProperties);
        Task<bool> DatabaseExistsAsync(DatabaseConnectionInfo connProperties, CancellationToken token); 
    }
}
