// Stand-in for Fleck (not served by the NuGet registry here): the WebSocket server members the
// service calls, over WebSocketSharp-netstandard's server.
using System;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Fleck
{
    /// <summary>One client's socket: the service sets the three handlers and sends replies.</summary>
    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        void Send(string message);
    }

    /// <summary>Listens at a ws:// location; Start hands every new connection to config.</summary>
    public class WebSocketServer
    {
        private readonly WebSocketSharp.Server.WebSocketServer server;

        public WebSocketServer(string location)
        {
            server = new WebSocketSharp.Server.WebSocketServer(location);
        }

        public void Start(Action<IWebSocketConnection> config)
        {
            server.AddWebSocketService<Connection>("/", connection => config(connection));
            server.Start();
        }

        private class Connection : WebSocketBehavior, IWebSocketConnection
        {
            private Action open = () => { }, close = () => { };
            private Action<string> message = text => { };

            Action IWebSocketConnection.OnOpen { get => open; set => open = value; }
            Action IWebSocketConnection.OnClose { get => close; set => close = value; }
            Action<string> IWebSocketConnection.OnMessage { get => message; set => message = value; }

            void IWebSocketConnection.Send(string text) => Send(text);

            protected override void OnOpen() => open();

            protected override void OnClose(CloseEventArgs e) => close();

            protected override void OnMessage(MessageEventArgs e) => message(e.Data);
        }
    }
}
