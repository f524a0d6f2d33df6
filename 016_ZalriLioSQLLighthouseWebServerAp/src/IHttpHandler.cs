/*
 * Sends one request and returns its response synchronously.
 */
namespace ZalriLio.SQLLighthouse.WebServer.ApiClient
{
    using System.Net.Http;

    public interface IHttpHandler
    {
        HttpResponseMessage Send(HttpRequestMessage message);
    }
}
