// Stand-in for the WebSocket server library 004 is written on (see README): what a connection is
// (ConnectionDetails, ConnectionType) and the service a factory makes for it, written from its callers.
using System;
using System.IO;
using System.Net.Sockets;

namespace WebSockets.Server
{
    public enum ConnectionType
    {
        Http,
        WebSocket,
        Unknown
    }

    public class ConnectionDetails
    {
        /// <summary>Origin header of the latest connection (null when it sent none).</summary>
        public static string domainConnect;

        public ConnectionDetails(Stream stream, TcpClient tcpClient, string path, ConnectionType connectionType, string header)
        {
            Stream = stream;
            TcpClient = tcpClient;
            Path = path;
            ConnectionType = connectionType;
            Header = header;
        }

        public Stream Stream { get; private set; }
        public TcpClient TcpClient { get; private set; }
        public string Path { get; private set; }
        public ConnectionType ConnectionType { get; private set; }
        public string Header { get; private set; }
    }

    public interface IService : IDisposable
    {
        /// <summary>Handles the connection until it is done.</summary>
        void Respond();
    }

    public interface IServiceFactory
    {
        IService CreateInstance(ConnectionDetails connectionDetails);
    }
}
