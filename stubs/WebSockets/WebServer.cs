// Stand-in for the WebSocket server library 004 is written on (see README): listens on a port of
// this machine, reads each connection's HTTP header (over TLS when given a certificate) and hands
// the connection to the service the factory makes for it.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using WebSockets.Common;
using WebSockets.Server;

namespace WebSockets
{
    public class WebServer : IDisposable
    {
        private readonly IServiceFactory _serviceFactory;
        private readonly IWebSocketLogger _logger;
        private TcpListener _listener;
        private X509Certificate2 _sslCertificate;

        public WebServer(IServiceFactory serviceFactory, IWebSocketLogger logger)
        {
            _serviceFactory = serviceFactory;
            _logger = logger;
        }

        /// <summary>Starts accepting on 127.0.0.1:port; throws when the port is taken.</summary>
        public void Listen(int port, X509Certificate2 sslCertificate)
        {
            _sslCertificate = sslCertificate;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            _logger.Information(GetType(), "Server started listening on port {0}", port);
            new Thread(AcceptLoop) { IsBackground = true }.Start(_listener);
        }

        private void AcceptLoop(object state)
        {
            TcpListener listener = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // listener stopped
                }
                new Thread(HandleClient) { IsBackground = true }.Start(client);
            }
        }

        private void HandleClient(object state)
        {
            TcpClient client = (TcpClient)state;
            try
            {
                Stream stream = client.GetStream();
                if (_sslCertificate != null)
                {
                    SslStream sslStream = new SslStream(stream, false);
                    sslStream.AuthenticateAsServer(_sslCertificate);
                    stream = sslStream;
                }
                string header = ReadHeader(stream);
                Match request = Regex.Match(header, @"^GET (\S+) HTTP/1\.1", RegexOptions.IgnoreCase);
                Match origin = Regex.Match(header, @"^Origin:\s*(.*?)\r?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                ConnectionDetails.domainConnect = origin.Success ? origin.Groups[1].Value : null;
                ConnectionType type = !request.Success ? ConnectionType.Unknown
                    : Regex.IsMatch(header, @"^Upgrade:\s*websocket\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline) ? ConnectionType.WebSocket
                    : ConnectionType.Http;
                string path = request.Success ? request.Groups[1].Value : null;
                ConnectionDetails details = new ConnectionDetails(stream, client, path, type, header);
                using (IService service = _serviceFactory.CreateInstance(details))
                {
                    service.Respond();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(GetType(), ex);
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>Reads up to and including the blank line that ends an HTTP header.</summary>
        private static string ReadHeader(Stream stream)
        {
            StringBuilder header = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                header.Append((char)b);
                if (header.Length >= 4 && header.ToString(header.Length - 4, 4) == "\r\n\r\n")
                    break;
            }
            return header.ToString();
        }

        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Stop();
                _listener = null;
            }
        }
    }
}
