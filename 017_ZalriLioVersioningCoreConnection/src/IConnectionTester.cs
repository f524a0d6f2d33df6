/*
 * Checks connectivity asynchronously, either for one connection string or for a target and shadow
 * database pair, with a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZalriLio.Versioning.Core.Connections
{
    public interface IConnectionTester
    {
        Task<bool> TestConnectionsAsync(DatabaseConnectionInfo connPropertiesTarget,
            DatabaseConnectionInfo connPropertiesShadow, 
            CancellationToken token);
        Task<bool> TestConnectionAsync(string connectionString, CancellationToken token);
    }
}
