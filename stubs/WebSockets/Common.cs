// Stand-in for the WebSocket server library 004 is written on (see README): the logger interface
// WebSocketsCmd.WebSocketLogger implements, written from its callers.
using System;

namespace WebSockets.Common
{
    public interface IWebSocketLogger
    {
        void Information(Type type, string format, params object[] args);
        void Warning(Type type, string format, params object[] args);
        void Error(Type type, string format, params object[] args);
        void Error(Type type, Exception exception);
    }
}
