// Stand-in for the WebSocket server library 004 is written on (see README): plain HTTP answers,
// a file under the web root or 400 Bad Request, written from their callers.
using System;
using System.IO;
using System.Text;
using WebSockets.Common;
using WebSockets.Responses;
using WebSockets.Server;

namespace WebSockets.Responses
{
    public static class HttpResponse
    {
        public static void Write(Stream stream, string status, string contentType, byte[] body)
        {
            string head = "HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }
    }
}

namespace WebSockets.Server.Http
{
    /// <summary>Serves the file the path names under the web root, else 404.</summary>
    public class HttpService : IService
    {
        private readonly Stream _stream;
        private readonly string _path;
        private readonly string _webRoot;
        private readonly IWebSocketLogger _logger;

        public HttpService(Stream stream, string path, string webRoot, IWebSocketLogger logger)
        {
            _stream = stream;
            _path = path;
            _webRoot = webRoot;
            _logger = logger;
        }

        public void Respond()
        {
            string root = Path.GetFullPath(_webRoot);
            string relative = Uri.UnescapeDataString(_path.Split('?')[0]).TrimStart('/');
            string file = Path.GetFullPath(Path.Combine(root, relative == "" ? "index.html" : relative));
            if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file))
            {
                _logger.Warning(GetType(), "File not found: {0}", _path);
                HttpResponse.Write(_stream, "404 Not Found", "text/plain", Encoding.UTF8.GetBytes("Not Found"));
                return;
            }
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string contentType = ext == ".html" || ext == ".htm" ? "text/html" : ext == ".js" ? "application/javascript" : ext == ".css" ? "text/css" : "application/octet-stream";
            HttpResponse.Write(_stream, "200 OK", contentType, File.ReadAllBytes(file));
        }

        public void Dispose()
        {
            _stream.Close();
        }
    }

    /// <summary>Answers any request it is given with 400 Bad Request.</summary>
    public class BadRequestService : IService
    {
        private readonly Stream _stream;
        private readonly string _header;
        private readonly IWebSocketLogger _logger;

        public BadRequestService(Stream stream, string header, IWebSocketLogger logger)
        {
            _stream = stream;
            _header = header;
            _logger = logger;
        }

        public void Respond()
        {
            _logger.Warning(GetType(), "Bad request: {0}", _header.Split('\r')[0]);
            HttpResponse.Write(_stream, "400 Bad Request", "text/plain", Encoding.UTF8.GetBytes("Bad Request"));
        }

        public void Dispose()
        {
            _stream.Close();
        }
    }
}
