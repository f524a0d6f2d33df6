// Stands in for a NuGet feed server (an outside service), for tries and tests on this machine. It
// listens on 127.0.0.1 only and takes the package push NuGet's push sends: a GET of the feed's
// root (answered 200), then PUT to <feed>/api/v2/package with the X-NuGet-ApiKey header and the
// package as the "package" part of a multipart form. A wrong API key gets 403; the package is
// stored as <id>.<version>.nupkg in the folder the feed was given, and the push is answered 201.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace NuGetFeed
{
    public sealed class Feed : LoopbackListener.LoopbackListener
    {
        private readonly string m_Folder;
        private readonly string m_ApiKey;

        /// <param name="port">0 takes a free port.</param>
        public Feed(string folder, string apiKey, int port = 0)
        {
            m_Folder = folder;
            m_ApiKey = apiKey;
            Directory.CreateDirectory(folder);
            Start(port);
        }

        protected override void Respond(HttpListenerRequest request, HttpListenerResponse response)
        {
            try
            {
                base.Respond(request, response);
            }
            catch (Exception exception) when (exception is InvalidDataException || exception is System.Xml.XmlException)
            {
                response.StatusCode = 400;
                response.StatusDescription = "Not a NuGet package: " + exception.Message;
            }
        }

        protected override int Handle(HttpListenerRequest request)
        {
            // NuGet's client first reads the feed's root to follow any redirect.
            if (request.HttpMethod == "GET" && request.Url.AbsolutePath.TrimEnd('/') is "" or "/api/v2")
                return 200;
            if (request.HttpMethod != "PUT" || !request.Url.AbsolutePath.TrimEnd('/').EndsWith("/api/v2/package", StringComparison.OrdinalIgnoreCase))
                return 404;
            if (!string.IsNullOrEmpty(m_ApiKey) && request.Headers["X-NuGet-ApiKey"] != m_ApiKey)
                return 403;

            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            var package = PackagePart(body, request.ContentType);
            using (var zip = new ZipArchive(new MemoryStream(package), ZipArchiveMode.Read))
            {
                var nuspec = zip.Entries.FirstOrDefault(e => e.FullName == e.Name && e.Name.EndsWith(".nuspec", StringComparison.OrdinalIgnoreCase))
                             ?? throw new InvalidDataException("no .nuspec");
                XElement metadata;
                using (var stream = nuspec.Open())
                {
                    metadata = XDocument.Load(stream).Root.Elements().First(e => e.Name.LocalName == "metadata");
                }
                string Value(string name) => metadata.Elements().First(e => e.Name.LocalName == name).Value.Trim();
                File.WriteAllBytes(Path.Combine(m_Folder, $"{Value("id")}.{Value("version")}.nupkg"), package);
            }
            return 201;
        }

        /// <summary>The "package" part of a multipart/form-data body, or the whole body otherwise.</summary>
        private static byte[] PackagePart(byte[] body, string contentType)
        {
            var boundaryAt = contentType?.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) ?? -1;
            if (boundaryAt < 0)
                return body;
            var boundary = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(boundaryAt + 9).Trim('"'));
            var text = Encoding.Latin1.GetString(body);
            var header = text.IndexOf("name=\"package\"", StringComparison.OrdinalIgnoreCase);
            if (header < 0)
                throw new InvalidDataException("no \"package\" part");
            var start = text.IndexOf("\r\n\r\n", header, StringComparison.Ordinal) + 4;
            var end = text.IndexOf(Encoding.Latin1.GetString(boundary), start, StringComparison.Ordinal);
            if (start < 4 || end < 0)
                throw new InvalidDataException("unterminated \"package\" part");
            return body.Skip(start).Take(end - start).ToArray();
        }
    }

    internal static class Program
    {
        // NuGetFeed [FOLDER [API-KEY [PORT]]]: serves until stopped (Ctrl+C).
        private static void Main(string[] args)
        {
            var folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "NuGetFeed"));
            var apiKey = args.Length > 1 ? args[1] : null;
            var feed = new Feed(folder, apiKey, args.Length > 2 ? int.Parse(args[2]) : 0);
            Console.WriteLine($"NuGet feed listening on {feed.Url} (API key {(apiKey == null ? "not checked" : "checked")}); packages go to {folder}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
