/*
 * Obtains authentication tokens for the given connection properties, returning no value.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public interface IAuthenticationTokenProvider
    {
        void GetAuthenticationTokens(ConnectionProperties conn);
    }
}
