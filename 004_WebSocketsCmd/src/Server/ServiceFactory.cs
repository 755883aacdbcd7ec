/*
 * Picks the service for each accepted connection: HTTP requests get an HttpService built from the
 * request path and the web root, WebSocket requests on "/plugin" get the plugin service, and
 * everything else gets a bad-request response.
 */
using WebSockets.Common;
using WebSockets.Responses;
using WebSockets.Server;
using WebSockets.Server.Http;

namespace WebSocketsCmd.Server
{
    /// <summary>
	/// Instantiates services that can be used to handle incoming connections.
	/// </summary>
	internal class ServiceFactory : IServiceFactory
	{
		#region Private Fields

		/// <summary>
		/// Set once in the constructor and passed to every service this factory creates.
		/// </summary>
		private readonly IWebSocketLogger _logger;
		private readonly string _webRoot;

		#endregion Private Fields

		#region Constructors

		public ServiceFactory(string webRoot, IWebSocketLogger logger)
		{
			_webRoot = webRoot;
			_logger = logger;
		}

		#endregion Constructors

		#region Public Methods

		public IService CreateInstance(ConnectionDetails connectionDetails)
		{
			switch (connectionDetails.ConnectionType)
			{
				case ConnectionType.Http:
					{
						return new HttpService(connectionDetails.Stream, connectionDetails.Path, _webRoot, _logger);
					}
				case ConnectionType.WebSocket:
					{
						// Matching is exact and case-sensitive, so "/Plugin" or "/plugin/" fall
						// through to the bad-request service.
						switch (connectionDetails.Path)
						{
							case "/plugin":
								return new PluginWebSocketService(
                                    connectionDetails.Stream, 
                                    connectionDetails.TcpClient, 
                                    connectionDetails.Header, 
                                    _logger);
						}
						// Leaves the outer switch so that unmatched WebSocket paths reach the
						// fallback below.
						break;
					}
			}
			// Reached for unmatched WebSocket paths and for any ConnectionType other than Http or
			// WebSocket.
			return new BadRequestService(connectionDetails.Stream, connectionDetails.Header, _logger);
		}

		#endregion Public Methods
	}
}
