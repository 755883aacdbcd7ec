/*
 * Runs the program's WebServer, with its ServiceFactory and logger created by reflection, on a
 * free loopback port, and talks to /plugin from a ClientWebSocket that carries an Origin header.
 * xUnit builds a new instance for each test, so each test gets its own server, port and
 * connection, and Dispose closes them. Ask sends one text frame and gathers one reply, connecting
 * on first use; Call wraps a request as JSON. The replies checked are a result string, then
 * RESPONSE_DATA_JOIN, then the callback name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using WebSockets;
using WebSockets.Common;
using WebSockets.Server;
using WebSocketsCmd.Server;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Program.Main behind its certificate step: the real WebServer with the real ServiceFactory on
    /// 127.0.0.1, plain ws, a page talking to PluginWebSocketService on /plugin.
    /// </summary>
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// The same value appears in the refusal text that
        /// LicenceGateRefusesGatedFunctionsAndEveryKey expects.
        /// </summary>
        private const string Origin = "http://page.test";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        private readonly WebServer _server;
        private readonly IServiceFactory _factory;
        private readonly IWebSocketLogger _logger;
        private readonly int _port;
        private readonly ClientWebSocket _client = new ClientWebSocket();

        public ServerTests()
        {
            // Reading StoreHome runs TestPki's static constructor, which sets XDG_CONFIG_HOME
            // before the logger is created.
            _ = Support.TestPki.StoreHome; // the logs go to the temp home
            Assembly program = typeof(WebSocketsCmd.Program).Assembly;
            // The true argument lets Activator use a non-public constructor.
            _logger = (IWebSocketLogger)Activator.CreateInstance(program.GetType("WebSocketsCmd.WebSocketLogger"), true);
            _factory = (IServiceFactory)Activator.CreateInstance(program.GetType("WebSocketsCmd.Server.ServiceFactory"),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { Path.GetTempPath(), _logger }, null);
            // Binding to port 0 lets the OS pick a free port; the probe is then stopped so
            // WebServer can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new WebServer(_factory, _logger);
            _server.Listen(_port, null);
            // Request headers only take effect at ConnectAsync, so this must be set before the
            // first Ask.
            _client.Options.SetRequestHeader("Origin", Origin);
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Dispose();
        }

        private string Ask(string text)
        {
            using (CancellationTokenSource cts = new CancellationTokenSource(Timeout))
            {
                // Only the first Ask connects; later calls reuse the socket, so all requests in
                // one test share a single connection.
                if (_client.State != WebSocketState.Open)
                    _client.ConnectAsync(new Uri("ws://127.0.0.1:" + _port + "/plugin"), cts.Token).Wait();
                _client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, cts.Token).Wait();
                MemoryStream answer = new MemoryStream();
                byte[] buffer = new byte[8192];
                WebSocketReceiveResult result;
                // A reply may take several receives or be longer than the 8192-byte buffer, so
                // each chunk is appended until EndOfMessage.
                do
                {
                    result = _client.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token).Result;
                    answer.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);
                return Encoding.UTF8.GetString(answer.ToArray());
            }
        }

        private string Call(int funcId, JArray args, string callback)
        {
            return Ask(new JObject { ["Funcid"] = funcId, ["Args"] = args, ["Callback"] = callback }.ToString());
        }

        [Fact]
        public void CheckAndVersionAreAnsweredWithTheCallbackJoined()
        {
            Assert.Equal(DocumentSigner.ERR_NONE + DocumentSigner.RESPONSE_DATA_JOIN + "onCheck", Call(7, new JArray(), "onCheck"));
            Assert.Equal(WebSocketsCmd.Program.VERSION + DocumentSigner.RESPONSE_DATA_JOIN + "onVersion", Call(11, new JArray(), "onVersion"));
        }

        [Fact]
        public void LicenceGateRefusesGatedFunctionsAndEveryKey()
        {
            // Function 4 is refused while the plugin is not running, and the refusal message names
            // the page's Origin.
            string notRunning = DocumentSigner.CreateJsonResult(-1, "", "Plugin is not running: " + Origin) + DocumentSigner.RESPONSE_DATA_JOIN + "onCms";
            Assert.Equal(notRunning, Call(4, new JArray("aGVsbG8=", "01"), "onCms"));
            string keyAnswer = Call(6, new JArray("any-licence-key"), "onKey");
            Assert.EndsWith(DocumentSigner.RESPONSE_DATA_JOIN + "onKey", keyAnswer);
            // The JSON before the joined callback carries a nonzero code, so the key was refused;
            // the repeated function 4 call that follows shows the gate stays closed.
            Assert.NotEqual(0, JObject.Parse(keyAnswer.Substring(0, keyAnswer.Length - (DocumentSigner.RESPONSE_DATA_JOIN + "onKey").Length))["code"].Value<int>());
            Assert.Equal(notRunning, Call(4, new JArray("aGVsbG8=", "01"), "onCms"));
        }

        [Fact]
        public void HeartbeatAndMalformedFramesAreAnswered()
        {
            Assert.Equal("CHECK OK", Ask("CHECKALIVE"));
            // A frame that is not JSON gets the wrong-arguments result, joined with ERR_NONE where
            // the callback name would go. The next Call on the same connection must still be
            // answered.
            Assert.Equal(DocumentSigner.CreateJsonResult(-1, "", DocumentSigner.ERR_WRONG_ARGS) + DocumentSigner.RESPONSE_DATA_JOIN + DocumentSigner.ERR_NONE, Ask("not json"));
            Assert.Equal(DocumentSigner.ERR_NONE + DocumentSigner.RESPONSE_DATA_JOIN + "again", Call(7, new JArray(), "again"));
        }

        [Fact]
        public void OtherSocketPathGetsBadRequest()
        {
            using (TcpClient raw = new TcpClient("127.0.0.1", _port))
            {
                raw.ReceiveTimeout = (int)Timeout.TotalMilliseconds;
                NetworkStream stream = raw.GetStream();
                // This is a raw upgrade request for a path other than /plugin, and only the status
                // line of the answer is read.
                byte[] request = Encoding.ASCII.GetBytes("GET /other HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                    "Sec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
                stream.Write(request, 0, request.Length);
                string answer = new StreamReader(stream, Encoding.ASCII).ReadLine();
                Assert.Equal("HTTP/1.1 400 Bad Request", answer);
            }
        }

        [Fact]
        public void TakenPortMakesListenThrow()
        {
            // The first server still holds the port, so the second Listen fails; ThrowsAny also
            // accepts subclasses of SocketException.
            using (WebServer second = new WebServer(_factory, _logger))
                Assert.ThrowsAny<SocketException>(() => second.Listen(_port, null));
        }
    }
}
