// Stand-in for the WebSocket server library 004 is written on (see README): the server side of an
// RFC 6455 connection (handshake, text frames, ping/pong, close), written from its callers.
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using WebSockets.Common;
using WebSockets.Responses;
using WebSockets.Server;

namespace WebSockets.Server.WebSocket
{
    public abstract class WebSocketService : IService
    {
        private const string HandshakeGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private readonly Stream _stream;
        private readonly TcpClient _tcpClient;
        private readonly string _header;
        private readonly IWebSocketLogger _logger;
        private readonly object _sendLock = new object();

        protected WebSocketService(Stream stream, TcpClient tcpClient, string header, bool noDelay, IWebSocketLogger logger)
        {
            _stream = stream;
            _tcpClient = tcpClient;
            _header = header;
            _logger = logger;
            _tcpClient.NoDelay = noDelay;
        }

        /// <summary>Answers the handshake, then reads frames until the client closes.</summary>
        public void Respond()
        {
            Match key = Regex.Match(_header, @"^Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (!key.Success)
            {
                _logger.Warning(GetType(), "Web socket request without Sec-WebSocket-Key");
                HttpResponse.Write(_stream, "400 Bad Request", "text/plain", Encoding.UTF8.GetBytes("Bad Request"));
                return;
            }
            string accept;
            using (SHA1 sha1 = SHA1.Create())
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key.Groups[1].Value + HandshakeGuid)));
            byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            _stream.Write(response, 0, response.Length);
            _stream.Flush();

            MemoryStream message = new MemoryStream();
            while (true)
            {
                int opcode;
                bool fin;
                byte[] payload = ReadFrame(out opcode, out fin);
                if (payload == null || opcode == 8)
                {
                    if (payload != null)
                        SendFrame(8, payload);
                    return;
                }
                if (opcode == 9)
                {
                    SendFrame(10, payload);
                    continue;
                }
                if (opcode == 1 || opcode == 0)
                {
                    message.Write(payload, 0, payload.Length);
                    if (fin)
                    {
                        string text = Encoding.UTF8.GetString(message.ToArray());
                        message.SetLength(0);
                        OnTextFrame(text);
                    }
                }
            }
        }

        /// <summary>Reads one frame and unmasks it; null when the connection has ended.</summary>
        private byte[] ReadFrame(out int opcode, out bool fin)
        {
            opcode = 0;
            fin = false;
            byte[] head = ReadExactly(2);
            if (head == null)
                return null;
            fin = (head[0] & 0x80) != 0;
            opcode = head[0] & 0x0F;
            bool masked = (head[1] & 0x80) != 0;
            long length = head[1] & 0x7F;
            if (length >= 126)
            {
                byte[] ext = ReadExactly(length == 126 ? 2 : 8);
                if (ext == null)
                    return null;
                length = 0;
                foreach (byte b in ext)
                    length = (length << 8) | b;
            }
            byte[] mask = masked ? ReadExactly(4) : null;
            byte[] payload = ReadExactly((int)length);
            if (payload == null || (masked && mask == null))
                return null;
            if (masked)
                for (int i = 0; i < payload.Length; i++)
                    payload[i] ^= mask[i % 4];
            return payload;
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        private void SendFrame(int opcode, byte[] payload)
        {
            MemoryStream frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else if (payload.Length <= ushort.MaxValue)
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(127);
                for (int shift = 56; shift >= 0; shift -= 8)
                    frame.WriteByte((byte)((long)payload.Length >> shift));
            }
            frame.Write(payload, 0, payload.Length);
            lock (_sendLock)
            {
                frame.WriteTo(_stream);
                _stream.Flush();
            }
        }

        protected void Send(string text)
        {
            SendFrame(1, Encoding.UTF8.GetBytes(text));
        }

        protected virtual void OnTextFrame(string text)
        {
        }

        public virtual void Dispose()
        {
            _stream.Close();
        }
    }
}
