// Shared by the stand-ins for outside web services (the NuGet feed, the DLM Dashboard): an HTTP
// listener on 127.0.0.1 only that answers each request with the status code its handler gives
// and writes one line a request to the console.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace LoopbackListener
{
    public abstract class LoopbackListener : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();

        public string Url { get; private set; }

        public void Dispose() => m_Listener.Close();

        /// <summary>Starts listening; 0 takes a free port.</summary>
        protected void Start(int port)
        {
            Url = $"http://127.0.0.1:{(port == 0 ? FreePort() : port)}/";
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The status code to answer the request with.</summary>
        protected abstract int Handle(HttpListenerRequest request);

        protected virtual void Respond(HttpListenerRequest request, HttpListenerResponse response)
        {
            response.StatusCode = Handle(request);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception exception) when (exception is HttpListenerException || exception is ObjectDisposedException)
                {
                    return;
                }
                using (var response = context.Response)
                {
                    Respond(context.Request, response);
                    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> {response.StatusCode}");
                }
            }
        }
    }
}
