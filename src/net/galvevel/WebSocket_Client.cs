/*
 * Connects one static websocket-sharp client; once the socket is open it sets Connected and sends
 * the login, text frames are split on # into Network.queueReceivedMessage like the TCP client's,
 * and a close sets Offline. Binary frames are only logged.
 */
using System;
using WebSocketSharp;

namespace net.galvevel
{
    //  ====================================
    //  W E B     S O C K E T    C L I E N T 
    //  ====================================

    class WebSocket_Client
    {
        public static WebSocket WS_Client;
        public static void StartClient()
        {
            WS_Client = new WebSocket("ws://localhost:8080/WS");

            WS_Client.OnMessage += (sender, e) => HandleServerMessage(e);
            WS_Client.OnClose += (sender, e) => HandleConnectionClosed(e);
            WS_Client.Connect();
            // after Connect, not in OnOpen: websocket-sharp hands a reply that comes during OnOpen to Delegate.BeginInvoke, which .NET lacks
            if (WS_Client.ReadyState == WebSocketState.Open) HandleConnectionOpened(WS_Client);
            Log.w("WebSocket connected on localhost:8080/WS",3);
        }
        static void HandleConnectionOpened(WebSocket client)
        {
            Log.w("WebSocket Server connected", 6);
            SendMessage("Hello from Client!");

            Network.ConnectionStatus = Network.NetworkStatus.Connected;
            ProfileManager.SendMsgConnectionLogin(ProfileManager.player.profile.NickName, ProfileManager.player.profile.Password);
        }

        /// <summary>
        /// RemoveEmptyEntries drops empty pieces, so "A##B#" queues only A and B.
        /// </summary>
        static void HandleServerMessage(MessageEventArgs e)
        {
            if (e.IsText)
            {
                Console.WriteLine("Received text message: " + e.Data);
                foreach (string s in e.Data.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries)) Network.queueReceivedMessage.Enqueue(s);
            }
            else if (e.IsBinary)
            {
                Console.WriteLine($"Received binary data of length: {e.RawData.Length}");
            }
        }

        /// <summary>
        /// Only the status changes here; unlike the TCP disconnect callback, no scene change
        /// follows.
        /// </summary>
        static void HandleConnectionClosed(CloseEventArgs e)
        {
            Console.WriteLine("Connection closed: " + e.Reason);
            Network.ConnectionStatus = Network.NetworkStatus.Offline;
        }

        /// <summary>
        /// Expects StartClient to have created WS_Client.
        /// </summary>
        public static void SendMessage(string message)
        {
            WS_Client.Send(message);
        }
        public static void SendImage(byte[] imageData)
        {
            WS_Client.Send(imageData);
        }


    }
}
