// The plain stand-in of the game's server: not the game's server, not rebuilt. It keeps only what
// clients tell it and answers each request with the reply the client code waits for.
// This file: listeners (the project's NetworkServer for text, WatsonTcp images, websocket-sharp
// ws://localhost:8080/WS relayed to the text listener), the connected players (the project's
// SrvPlayer in SrvManager.list_players), the dispatcher and Reply. Rooms.cs and Social.cs hold the
// lobby and social parts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using net.galvevel;
using WatsonTcp;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    public partial class Server
    {
        public const string Ip = "127.0.0.1";
        public const int HttpPort = 8080;

        internal readonly object Sync = new object();
        internal readonly Dictionary<int, PlayerData> Players = new Dictionary<int, PlayerData>();
        internal readonly Dictionary<int, List<GameStats>> Stats = new Dictionary<int, List<GameStats>>();

        private WatsonTcpServer img;
        private HttpServer http;

        // The connected players, one a connection (profile.Id 0 until logged in)
        internal static List<SrvPlayer> Online => SrvManager.Instance.list_players;

        public static Server Start(string dataDir)
        {
            // SrvPlayer and Config keep their files under the relative folder "Data"
            Directory.CreateDirectory(dataDir);
            Directory.SetCurrentDirectory(dataDir);

            Server srv = new Server();
            srv.LoadPlayers();
            SrvManager.Instance = new SrvManager();

            string txt = NetworkServer.NetworkTCP_start();
            NetworkServer.server.Events.ClientConnected += (o, e) => srv.Connected(e.IpPort);
            NetworkServer.server.Events.ClientDisconnected += (o, e) => srv.Disconnected(e.IpPort);
            NetworkServer.server.Events.MessageReceived += (o, e) => srv.Received(e.IpPort, Encoding.UTF8.GetString(e.Data));

            srv.img = new WatsonTcpServer(Ip, NetworkClient.SERVER_PORT_IMG);
            srv.img.Events.MessageReceived += (o, e) => srv.ImageReceived(e.Data);
            srv.img.Start();

            // Port 8080 serves the websocket /WS and the geo-IP GET /geo/<ip> (GeoIp.cs)
            srv.http = new HttpServer(IPAddress.Loopback, HttpPort);
            srv.http.AddWebSocketService<WsSession>("/WS");
            srv.http.OnGet += (o, e) => srv.GeoIp(e);
            srv.http.Start();

            Console.WriteLine("Stand-in server listening on " + txt + " / " + NetworkClient.SERVER_PORT_IMG + ", " + HttpPort + " (ws /WS, http /geo/)");
            return srv;
        }

        public void Stop()
        {
            StopRooms();
            http.Stop();
            img.Stop();
            NetworkServer.server.Stop();
        }

        // Players and stats kept with the project's SrvPlayer files, seeded with its test players
        private void LoadPlayers()
        {
            string dir = Path.Combine(Config.GetDataPath(), "Players");
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, "*.json").Length == 0)
                SrvPlayer.CreateTestPlayersWithGameStats();

            foreach (string f in Directory.GetFiles(dir, "*.json"))
            {
                PlayerData p = SrvPlayer.LoadPlayerData(int.Parse(Path.GetFileNameWithoutExtension(f)));
                if (p != null && p.Id > 0)
                    Players[p.Id] = p;
            }
            string games = Path.Combine(Config.GetDataPath(), "Games");
            if (Directory.Exists(games))
            {
                foreach (string f in Directory.GetFiles(games, "*.json"))
                {
                    GameStats gs = Json.JsonToGameStats(File.ReadAllText(f));
                    Stats[gs.Id] = new List<GameStats> { gs };
                }
            }
        }

        private void Connected(string ipPort)
        {
            lock (Sync)
            {
                Online.Add(new SrvPlayer { IpPort = ipPort });
            }
        }

        private void Disconnected(string ipPort)
        {
            lock (Sync)
            {
                SrvPlayer s = Online.Find(x => x.IpPort == ipPort);
                if (s == null)
                    return;
                Online.Remove(s);
                PlayerLeft(s);
            }
        }

        // Several messages may come "#"-joined, as the client reads them
        private void Received(string ipPort, string data)
        {
            foreach (string one in data.Split('#'))
            {
                MessageStruct m = new MessageStruct();
                if (one.Length == 0 || one.Split(';').Length < 18 || !m.DeSerialize(one))
                    continue;   // e.g. the websocket client's greeting
                lock (Sync)
                {
                    SrvPlayer s = Online.Find(x => x.IpPort == ipPort);
                    if (s == null)
                        return;
                    try
                    {
                        Dispatch(s, m);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Stand-in server: " + m.CodeMsg + " failed: " + e);
                    }
                }
            }
        }

        private void Dispatch(SrvPlayer s, MessageStruct m)
        {
            if (HandleRooms(s, m)) return;
            if (HandleSocial(s, m)) return;
            HandleAccounts(s, m);
        }

        internal void Reply(SrvPlayer s, MessageStruct m)
        {
            NetworkServer.SendStrMsg(s.IpPort, m.Serialize());
        }

        internal PlayerData PlayerByNick(string nick)
        {
            return Players.Values.FirstOrDefault(p => string.Equals(p.NickName, nick, StringComparison.OrdinalIgnoreCase));
        }

        // Drops a connection: FSDISCONNECT, then the connection closes
        internal void Drop(SrvPlayer s)
        {
            Reply(s, new MessageStruct { Dest = "F", CodeMsg = Consts.EV_PROFILE_SERVER_DISCONNECT_PLAYER, PlayerTarget = s.profile.Id });
            Online.Remove(s);
            PlayerLeft(s);
            // closed a moment later, so that FSDISCONNECT is read before the connection ends
            Task.Delay(200).ContinueWith(t => { lock (Sync) NetworkServer.server.DisconnectClient(s.IpPort); });
        }

        // The WebGL path: each websocket is relayed to the text listener, as one more TCP client, so
        // that NetworkServer.SendStrMsg reaches its player as any other
        internal class WsSession : WebSocketBehavior
        {
            private WatsonTcpClient tcp;

            // Nothing waits in OnOpen: a message coming in while it runs makes websocket-sharp call
            // Delegate.BeginInvoke (not on .NET), which drops the connection. Relayed from its first message.
            protected override void OnClose(CloseEventArgs e) { tcp?.Disconnect(); }
            protected override void OnMessage(MessageEventArgs e)
            {
                if (tcp == null)
                {
                    tcp = new WatsonTcpClient(Ip, NetworkClient.SERVER_PORT_TXT);
                    // pictures ("I" then the header, as NetworkClient reads them) go as bytes, messages as text
                    tcp.Events.MessageReceived += (o, m) => { if (m.Data[0] == 'I') Send(m.Data); else Send(Encoding.UTF8.GetString(m.Data)); };
                    tcp.Events.ServerDisconnected += (o, d) => Context.WebSocket.Close();
                    tcp.Connect();
                }
                if (e.IsText)
                    tcp.Send(e.Data);
            }
        }
    }
}
