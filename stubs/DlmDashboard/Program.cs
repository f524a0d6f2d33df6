// Stands in for the DLM Dashboard web server (an outside service), for tries and tests on this
// machine. It listens on 127.0.0.1 only and takes the schema declaration the dashboard API client
// sends: POST <dashboard>/api/schemadeclaration with the Api-Version header (1.0.0, else 501), the
// zipped package as the body and its schemaId, clientApplicationName and further values as
// escaped parameters of the form-data Content-Disposition header (schemaId missing or not a GUID,
// or an empty body: 400). It stores <schemaId>.nupkg and <schemaId>.txt (one "name=value" line a
// parameter) in the folder it was given and answers 200.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;

namespace DlmDashboard
{
    public sealed class Dashboard : LoopbackListener.LoopbackListener
    {
        private readonly string m_Folder;

        /// <param name="port">0 takes a free port.</param>
        public Dashboard(string folder, int port = 0)
        {
            m_Folder = folder;
            Directory.CreateDirectory(folder);
            Start(port);
        }

        protected override int Handle(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST" || !request.Url.AbsolutePath.TrimEnd('/').EndsWith("/api/schemadeclaration", StringComparison.OrdinalIgnoreCase))
                return 404;
            if (request.Headers["Api-Version"] != "1.0.0")
                return 501;
            if (!ContentDispositionHeaderValue.TryParse(request.Headers["Content-Disposition"], out var disposition))
                return 400;
            var parameters = disposition.Parameters.Select(p => (p.Name, Value: Uri.UnescapeDataString(p.Value ?? string.Empty))).ToList();
            var schemaId = parameters.FirstOrDefault(p => p.Name == "schemaId").Value;
            if (!Guid.TryParse(schemaId, out _))
                return 400;

            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                if (buffer.Length == 0)
                    return 400;
                File.WriteAllBytes(Path.Combine(m_Folder, schemaId + ".nupkg"), buffer.ToArray());
            }
            File.WriteAllLines(Path.Combine(m_Folder, schemaId + ".txt"), parameters.Select(p => p.Name + "=" + p.Value));
            return 200;
        }
    }

    internal static class Program
    {
        // DlmDashboard [FOLDER [PORT]]: serves until stopped (Ctrl+C).
        private static void Main(string[] args)
        {
            var folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "DlmDashboard"));
            var dashboard = new Dashboard(folder, args.Length > 1 ? int.Parse(args[1]) : 0);
            Console.WriteLine($"DLM Dashboard listening on {dashboard.Url}; schema declarations go to {folder}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
